/*
 * Clears or sets the read-only attribute on a file, doing nothing when the file does not exist;
 * the other classes clear it before overwriting a file.
 */
using System.IO;

namespace OmniConfigCs
{
    public class OmniFileAttributes
    {
        public void RemoveReadOnlyAttributes(string PathToFile)
        {
            if (File.Exists(PathToFile))
            {
                var attributes = File.GetAttributes(PathToFile);
                if((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    attributes = RemoveAttribute(attributes, FileAttributes.ReadOnly);
                    File.SetAttributes(PathToFile, attributes);
                }
            }
        }

        public void SetReadOnlyAttributes(string PathToFile)
        {
            if (File.Exists(PathToFile))
            {
                // The attribute is written only when the flag is missing, and other attributes are
                // kept by OR-ing it in.
                if ((File.GetAttributes(PathToFile) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                {
                    File.SetAttributes(PathToFile, File.GetAttributes(PathToFile) | FileAttributes.ReadOnly);
                }
            }
        }
        
        private FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            // Masks out only the given bits, e.g. ReadOnly | Archive with ReadOnly removed leaves
            // Archive.
            return attributes & ~attributesToRemove;
        }

    }
}
