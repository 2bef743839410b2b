/*
 * Plain data holder for a main window handle, child handles and current position flags.
 */
namespace WebSendMessage;

public class parameter
{
    public uint HandleMain;
    /// <summary>
    /// Starts as an empty array, so it is not null before assignment.
    /// </summary>
    public uint[] HandleChild = new uint[0];
    public int nowCol;
    public int nowRow;
    public bool nowWSize;
    public bool nowScrOfs;
    public bool nowWAuto;
}
