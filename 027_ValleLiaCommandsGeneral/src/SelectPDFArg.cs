/*
 * Holds a PDF selection, namely local file, cloud file, password and page number, all set by the
 * constructor.
 */
namespace ValleLia.Commands.General
{
  public class SelectPDFArg
  {
    public string FileName;
    public string CloudFileName;
    public string Password;
    public int PageNumber;


    public SelectPDFArg(string fileName, string cloudFileName, string password, int pageNumber)
    {
      FileName = fileName;
      CloudFileName = cloudFileName;
      Password = password;
      PageNumber = pageNumber;
    }
  }
}
