/*
 * Writes device switches as DWORD registry values: flagged touch pads, keyboard lighting followed
 * by a signalled global event, and auto-rotation.
 */
using System.Threading;
using Microsoft.Win32;

namespace StaticTools
{
    public static class Tools
    {
        private const string FlipKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\BRIVERIA\Flip";

        public static void SetTouchPad(bool enable, bool[] devices)
        {
            for (int i = 0; i < devices.Length; i++)
            {
                // Unflagged indexes are skipped and keep their old value; index i writes
                // TouchPad{i}.
                if (devices[i])
                {
                    Registry.SetValue(FlipKey, "TouchPad" + i, enable ? 1 : 0);
                }
            }
        }

        public static void SetLightKeyboardWithEvent(bool on)
        {
            // Written before the event is set, so a woken waiter reads the new value.
            Registry.SetValue(FlipKey, "LightKeyboard", on ? 1 : 0);
            using (EventWaitHandle changed = new EventWaitHandle(false, EventResetMode.AutoReset, @"Global\BRIVERIA.Flip.LightKeyboard"))
            {
                changed.Set();
            }
        }

        public static void SetGSensor(bool enable)
        {
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\AutoRotation", "Enable", enable ? 1 : 0);
        }
    }
}
