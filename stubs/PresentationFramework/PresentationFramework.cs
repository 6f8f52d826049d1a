// Stand-in for WPF's PresentationFramework, for the tests under Mono only: Mono has no WPF, and it
// loads the type of every field of a class that it sets up. Registry and GARSARALocalClient name
// TellaRix's windows and controls in their fields, so Mono needs the bases of those: Window,
// UserControl and TabItem. Nothing here draws or runs; on Windows the real assembly is used.
namespace System.Windows
{
    public class Window
    {
    }
}

namespace System.Windows.Controls
{
    public class UserControl
    {
    }

    public class TabItem
    {
    }
}
