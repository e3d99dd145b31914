namespace ValleLia.Entities
{
    /// <summary>
    /// An entity made of a row of points (a polyline or polygon) whose points the modify
    /// commands address by index.
    /// </summary>
    public interface IPolygon
    {
        int GetPointCount();
        bool IsClosed();
        string GetPointBaseName();
    }
}
