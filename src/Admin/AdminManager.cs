namespace WelmeLin.Admin
{
    public class AdminManager
    {
        /// <summary>
        /// When set, steps that wait for the Next button go on by themselves.
        /// </summary>
        public static bool AutoProceed;
    }
}
