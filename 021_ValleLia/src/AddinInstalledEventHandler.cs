/*
 * Declares the delegate signature that receives only the sender object.
 */
namespace ValleLia { 
	public delegate void AddinInstalledEventHandler(object sender);
}
