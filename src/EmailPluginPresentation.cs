/*
 * Registers the WPF presentation for EmailPlugin, giving it a fixed COM GUID and an AutoDual class
 * interface.
 */
using System.Runtime.InteropServices;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;

namespace AutoMate.Plugins.Email.UI
{
    [PluginPresentation(Ui = typeof(WpfUi))]
    [PluginAttribute(DefinedBy = typeof(EmailPlugin))]
    [Guid("C8C0CECA-F9A5-4609-B526-75AE013B4ED6")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class EmailPluginPresentation : AmPresentation
    {
    }
}
