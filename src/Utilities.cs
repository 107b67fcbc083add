using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RemoteCS
{
    /// <summary>
    /// Turns a remote's button code into an action, and an action into a key press sent by scan
    /// code.
    /// </summary>
    public static class Utilities
    {
        private const int KEY_UNDEFINED = 9;

        private const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
        private const uint KEYEVENTF_KEYUP = 0x0002;
        private const uint KEYEVENTF_SCANCODE = 0x0008;

        // Button code (first byte of a frame) to action, for the default mapping.
        private static readonly Dictionary<byte, int> defaultActions = new Dictionary<byte, int>
        {
            { 0x20, 0 }, { 0x21, 1 }, { 0x22, 2 }, { 0x23, 3 }, { 0x24, 4 },
            { 0x25, 5 }, { 0x26, 6 }, { 0x27, 7 }, { 0x28, 8 }
        };

        // Button code to action, for GamePlan.
        private static readonly Dictionary<byte, int> gamePlanActions = new Dictionary<byte, int>
        {
            { 0x20, 0 }, { 0x21, 2 }, { 0x22, 1 }, { 0x23, 4 }, { 0x24, 3 },
            { 0x25, 6 }, { 0x26, 5 }, { 0x27, 8 }, { 0x28, 7 }
        };

        // Action to scan code; 0xE0 in the high byte marks an extended key.
        private static readonly int[] scanCodes =
        {
            0x39,   // Space
            0xE04B, // Left
            0xE04D, // Right
            0xE048, // Up
            0xE050, // Down
            0xE049, // Page Up
            0xE051, // Page Down
            0xE047, // Home
            0xE04F  // End
        };

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        public static int GetAction(byte[] list, bool gamePlanMode)
        {
            int action;
            return (gamePlanMode ? gamePlanActions : defaultActions).TryGetValue(list[0], out action) ? action : KEY_UNDEFINED;
        }

        public static int ScanFromAction(int action)
        {
            return (action >= 0 && action < scanCodes.Length) ? scanCodes[action] : -1;
        }

        public static void send_key_down(int scanCode)
        {
            SendKey(scanCode, 0);
        }

        public static void send_key_up(int scanCode)
        {
            SendKey(scanCode, KEYEVENTF_KEYUP);
        }

        private static void SendKey(int scanCode, uint flags)
        {
            flags |= KEYEVENTF_SCANCODE;
            if (scanCode > 0xFF)
            {
                flags |= KEYEVENTF_EXTENDEDKEY;
            }
            keybd_event(0, (byte)(scanCode & 0xFF), flags, UIntPtr.Zero);
        }
    }
}
