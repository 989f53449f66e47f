/*
 * Version and UpdateFolder come from XML; CompareUpdaterVersions sets IsNewer.
 */
namespace com.obrefen.mivatia.beautywall.core.Model
{
    public class UpdateInfo
    {
        public string Version { get; set; }
        public string UpdateFolder { get; set; }
        public bool IsNewer { get; set; }
    }
}
