/*
 * Lets a Windows Forms common dialog open modal to a WPF window by wrapping that window's handle
 * as its Win32 owner.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

//Mixing BCL GetFolder dialog with WPF

public static class FolderBrowserDialogExtensions {
    public static DialogResult ShowDialog(this CommonDialog dialog, Window parent) {
        System.Windows.Forms.IWin32Window win32Window = NativeWindow.FromHandle(new WindowInteropHelper(parent).Handle);
        return dialog.ShowDialog(win32Window);
    }
}
