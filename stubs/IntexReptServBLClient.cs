// Plain stand-in for the client of the remote report service, which can't be had here. The project
// only hands it on; nothing calls a member of it.
namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
    }
}
