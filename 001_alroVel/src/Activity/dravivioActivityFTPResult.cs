/*
 * Result of an FTP test: a success flag and the previous and new FTP.
 */
namespace alroVel.Activity
{
    public class dravivioActivityFTPResult
    {
        public bool Success { get; set; }
        public int OldValue { get; set; }
        public int NewValue { get; set; }
    }
}
