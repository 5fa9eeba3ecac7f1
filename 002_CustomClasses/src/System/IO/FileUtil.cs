/*
 * Treats a file as locked when it cannot be opened for reading with no sharing. Any IOException
 * returns true, and other exceptions are rethrown.
 */
using System;
using System.IO;

namespace System.IO
{
    internal static class FileUtil
    {
        public static bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                // FileNotFoundException is an IOException, so a missing file also reports as
                // locked.
                return true;
            }
            catch(Exception e)
            {
                throw e;
            }
            return false;
        }
    }
}
