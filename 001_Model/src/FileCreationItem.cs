/*
 * Groups the temporary, final and extension-less names of one target file.
 */
namespace Model
{
    public class FileCreationItem
    {
        public string TargetTempFileName { get; set; }
        public string TargetFileName { get; set; }
        public string TargetFileNameWithoutExtension { get; set; }
    }
}
