/*
 * Gives each test instance its own temporary folder and deletes it in Dispose.
 */
using System;
using System.IO;

namespace OmniConfigCs.Tests
{
    /// <summary>A fresh temporary folder for each test, deleted afterwards.</summary>
    public abstract class TempFolder : IDisposable
    {
        protected readonly string Folder = Directory.CreateTempSubdirectory("omniconfig-").FullName;

        public virtual void Dispose()
        {
            foreach (string file in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories))
            {
                // Tests leave read-only files behind, so every file is reset to Normal before the
                // recursive delete.
                File.SetAttributes(file, FileAttributes.Normal);
            }

            Directory.Delete(Folder, true);
        }
    }
}
