/// <summary>
/// The popup system's namespace, which a user data model imports; its types are global (PopupPanelManager, PopupPanelType).
/// </summary>
namespace PopupPanelSystem
{
}
