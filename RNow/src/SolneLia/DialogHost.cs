/*
 * Shows WPF content inside its own Win32 child window. A Border created with the host becomes the
 * root visual of an HwndSource, which is built under the parent handle when the host creates its
 * window and disposed when that window is destroyed. Content reads and writes the Border's child.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Drawing = System.Drawing;

namespace SolneLia {
  public class DialogHost : HwndHost {
    private Border content;
    private HwndSource source;
    private const int WS_CHILD = 0x40000000;
    private const int WS_VISIBLE = 0x10000000;

    //------------------------------------------
    public DialogHost() {
      content = new Border();
    }

    //------------------------------------------
    public UIElement Content {
      get {
        return (UIElement)content.Child;
      }
      set {
        content.Child = value;
      }
    }

    //------------------------------------------
    protected override Size MeasureOverride(Size constraint) {
      // The host's layout size comes from the Border, so it asks for whatever its child wants
      // within the constraint.
      content.Measure(constraint);
      return content.DesiredSize;
    }

    //------------------------------------------
    protected override HandleRef BuildWindowCore(HandleRef hwndParent) {
      source = new HwndSource(new HwndSourceParameters() {
        WindowStyle = WS_VISIBLE | WS_CHILD,
        UsesPerPixelOpacity = true,
        ParentWindow = hwndParent.Handle
      });

      source.RootVisual = content;
      // With Manual sizing, the host's layout sets the child window's size instead of the content.
      source.SizeToContent = SizeToContent.Manual;

      return source.CreateHandleRef();
    }

    //------------------------------------------
    protected override void DestroyWindowCore(HandleRef hwnd) {
      source.Dispose();
    }

  }
}
