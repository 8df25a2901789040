using System.Runtime.InteropServices;

namespace EvriNia.Helper
{
    public static class DisplayHelper
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        /// <summary>
        /// Off: the display stays on and the screen saver doesn't start until it is enabled again.
        /// </summary>
        public static void ScreenSaverEnable(bool enable)
        {
            SetThreadExecutionState(enable ? ES_CONTINUOUS : ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
        }
    }
}
