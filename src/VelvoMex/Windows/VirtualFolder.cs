/*
 * Pairs an alias with the physical folder it maps to; both values come from the constructor and
 * stay writable.
 */
namespace VelvoMex.Windows
{
    public class VirtualFolder
    {
        public VirtualFolder(string aAlias, string aPhysicalFolder)
        {
            this.Alias = aAlias;
            this.PhysicalFolder = aPhysicalFolder;
        }

        public string Alias { get; set; }
        public string PhysicalFolder { get; set; }
    }
}
