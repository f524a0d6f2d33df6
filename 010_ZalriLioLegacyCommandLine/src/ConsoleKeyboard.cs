using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using ZalriLio.Util;

namespace ZalriLio.Legacy.CommandLine
{
    /// <summary>
    /// Callers must be signed with the strong-name key in this attribute; the check is made when a
    /// caller is linked against this class.
    /// </summary>
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
    internal class ConsoleKeyboard : DisposableBase
    {
        /// <summary>
        /// Passing -10 to GetStdHandle selects the standard input handle of the Win32 console API.
        /// </summary>
        private static readonly IntPtr STD_INPUT_HANDLE = new IntPtr(-10);

        // get standard handle
        [DllImport("kernel32", SetLastError = true)]
        private static extern IntPtr GetStdHandle(IntPtr whichHandle);

        // 'get' modes
        [DllImport("kernel32", SetLastError = true)]
        private static extern bool GetConsoleMode(IntPtr handle, out uint mode);

        // 'set' modes
        [DllImport("kernel32", SetLastError = true)]
        private static extern bool SetConsoleMode(IntPtr handle, uint mode);

        // flush input buffer
        [DllImport("kernel32", SetLastError = true)]
        private static extern bool FlushConsoleInputBuffer(IntPtr hConsoleInput);

        // look in input buffer for event records
        [DllImport("kernel32.dll")]
        static extern bool PeekConsoleInput(IntPtr hConsoleInput,
           [Out] INPUT_RECORD[] lpBuffer, uint nLength,
           out uint lpNumberOfEventsRead);

        // input event struct
        public struct INPUT_RECORD
        {
            /// <summary>
            /// Only key events are read, so the record lays out just the key variant after the
            /// event type.
            /// </summary>
            public ushort EventType;
            public KEY_EVENT_RECORD KeyEvent;
        };

        public struct KEY_EVENT_RECORD
        {
            public bool bKeyDown;
            public ushort wRepeatCount;
            public ushort wVirtualKeyCode;
            public ushort wVirtualScanCode;
            public char UnicodeChar;
            public uint dwControlKeyState;
        }

        // MODE flags
        [Flags]
        public enum ConsoleInputMode : int
        {
            Raw = 0x00,
            ProcessedInput = 0x01,
            LineInput = 0x02,
            EchoInput = 0x04,
            WindowInput = 0x08,
            MouseInput = 0x10,
        }
        // event types
        public enum EventType : ushort
        {
            KEY_EVENT = 0x0001,
            MOUSE_EVENT = 0x0002,
            MENU_EVENT = 0x0008,
        }

        /// <summary>
        /// Modifier bits within dwControlKeyState; Ctrl and Alt each have a left and a right flag.
        /// </summary>
        private const UInt32 LEFT_CTRL_PRESSED = 8;
        private const UInt32 RIGHT_CTRL_PRESSED = 4;
        private const UInt32 LEFT_ALT_PRESSED = 2;
        private const UInt32 RIGHT_ALT_PRESSED = 1;
        private const UInt32 SHIFT_PRESSED = 16;


        private IntPtr m_hConsole;
        private UInt32 m_OldKeyboardMode;

        /// <summary>
        /// Constructor
        /// </summary>
        internal ConsoleKeyboard()
        {
            // get handle to console input buffer - this is the only
            // handle through which we can read keyboard input
            m_hConsole = GetStdHandle(STD_INPUT_HANDLE);

            // get current setting for console input buffer
            if (!GetConsoleMode(m_hConsole, out m_OldKeyboardMode))
            {
                // Fails when standard input is not a console, for example when it is redirected;
                // callers such as Block depend on this throw.
                throw new ApplicationException("GetConsoleMode failed");
            }

            // set console input buffer to get only key input (no mouse or window events)
            uint NewKeyboardMode = (uint)ConsoleInputMode.Raw;
            // Raw mode clears processed input, so Ctrl+C arrives as a key event instead of raising
            // a console break signal.
            if (!SetConsoleMode(m_hConsole, NewKeyboardMode))
            {
                throw new ApplicationException("SetConsoleMode failed");
            }
        }

        /// <summary>
        /// Returns true if the user hits the escape key or ctrl+c.
        /// All other key hits are flushed from the input buffer.
        /// </summary>
        /// <returns>true if the user hits the escape key or ctrl+c.</returns>
        internal bool HasEscapeOrCtrlCBeenHit()
        {
            // Throws once disposed, because the console mode may already have been restored.
            CheckDisposed();

            // max events to look at in the event queue
            const uint MAX_EVENTS = 128;

            // read input buffer without removing events
            uint NumEventsRead;
            // Must be at least of size MAX_EVENTS otherwise PeekConsoleInput fails
            INPUT_RECORD[] irInBuffer = new INPUT_RECORD[1000];
            // Peeking leaves events in the buffer, so a key that is not Escape or Ctrl+C is seen
            // again until the buffer is flushed.
            if (PeekConsoleInput(m_hConsole, irInBuffer, MAX_EVENTS, out NumEventsRead))
            {
                for (int i = 0; i < NumEventsRead; i++)
                {
                    // Key-up events and non-key events are skipped, so one keypress counts only
                    // once.
                    if (irInBuffer[i].EventType == (ushort)EventType.KEY_EVENT && irInBuffer[i].KeyEvent.bKeyDown)
                    {
                        // Matches Escape, or C (virtual key 67) with either Ctrl held and no Alt
                        // or Shift; Ctrl+Shift+C does not count.
                        if ((irInBuffer[i].KeyEvent.UnicodeChar == (char)27) ||
                            (irInBuffer[i].KeyEvent.wVirtualKeyCode == (char)67 &&
                            (irInBuffer[i].KeyEvent.dwControlKeyState & (RIGHT_CTRL_PRESSED | LEFT_CTRL_PRESSED)) != 0 &&
                            (irInBuffer[i].KeyEvent.dwControlKeyState & (RIGHT_ALT_PRESSED | LEFT_ALT_PRESSED | SHIFT_PRESSED)) == 0))
                        {
                            // Returns without flushing, so the matching key stays in the buffer.
                            return true;
                        }
                    }
                }
                // Discards only when nothing matched, so ordinary keystrokes cannot fill the
                // buffer or be read later.
                FlushConsoleInputBuffer(m_hConsole);
            }
            return false;
        }

        /// <summary>
        /// The console mode is put back only on explicit disposal, never from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // restore previous mode
                    SetConsoleMode(m_hConsole, m_OldKeyboardMode);
                }
            }
            base.Dispose(disposing);
        }
    }
}
