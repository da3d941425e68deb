// Stands in for Google2u (the spreadsheet-to-code exporter): the base of its generated data
// classes. src/PopupPanelManager.cs imports Google2u and calls nothing of it.
namespace Google2u
{
    public abstract class Google2uComponentBase
    {
    }
}
