using System.Windows;

namespace SmartShareDMR
{
    public partial class MainWindow : Window
    {
        #region MessageFilter class
        public partial class MessageFilter : System.Windows.Forms.IMessageFilter
        {
            /// <summary>
            /// Windows Messages constants from MSDN text and WinUser.h at least.
            /// </summary>
            /// 
            public enum MessageInputType
            {
                /// <summary>
                /// Key down message from the OS
                /// </summary>
                WM_KEYDOWN = 0x100,

                /// <summary>
                /// Key up message from the OS
                /// </summary>
                WM_KEYUP = 0x101,

                /// <summary>
                /// System Key down message from the OS
                /// </summary>
                WM_SYSKEYDOWN = 0x104,

                /// <summary>
                /// System Key up message from the OS
                /// </summary>
                WM_SYSKEYUP = 0x105,

                /// <summary>
                /// Mouse move message from the OS
                /// </summary>
                WM_MOUSEMOVE = 0x0200,

                /// <summary>
                /// Left mouse down message from the OS
                /// </summary>
                WM_LBUTTONDOWN = 0x0201,

                /// <summary>
                /// Left mouse up message from the OS
                /// </summary>
                WM_LBUTTONUP = 0x0202,

                /// <summary>
                /// Left mouse double click message from the OS
                /// </summary>
                WM_LBUTTONDBLCLK = 0x0203,

                /// <summary>
                /// Right mouse down message from the OS
                /// </summary>
                WM_RBUTTONDOWN = 0x0204,

                /// <summary>
                /// Right mouse up message from the OS
                /// </summary>
                WM_RBUTTONUP = 0x0205,

                /// <summary>
                /// Mouse wheel message from the OS
                /// </summary>
                WM_MOUSEWHEEL = 0x020A,
            }
        }
        #endregion

        #region RECT struct
        /// <summary>
        /// Mirrors the Win32 RECT layout: four ints in Left, Top, Right, Bottom order. The field
        /// order must stay as it is if the struct is ever marshalled to native code.
        /// </summary>
        public struct RECT
        {
            /// <summary>
            /// Edges are absolute coordinates, so width is Right minus Left. For example, Left 10
            /// and Right 110 give a width of 100.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
        #endregion

        /// <summary>
        /// A parameterless callback signature, usable with Dispatcher.Invoke to run work on the UI
        /// thread.
        /// </summary>
        public delegate void ThisDelegate();
    }
}
