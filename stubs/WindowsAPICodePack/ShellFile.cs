// Stand-in for the Windows shell's file properties (the API code pack's ShellFile), which can't be
// had here: the renderer reads a media file's play length from them. The shell's property handlers
// are not here, so a file's Duration has no value (the code then treats the length as unknown).
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile
    {
        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
            return new ShellFile();
        }

        public ShellFileProperties Properties { get; } = new ShellFileProperties();
    }

    public class ShellFileProperties
    {
        public SystemProperties System { get; } = new SystemProperties();
    }

    public class SystemProperties
    {
        public MediaProperties Media { get; } = new MediaProperties();
    }

    public class MediaProperties
    {
        // In 100 ns units.
        public ShellProperty<ulong?> Duration { get; } = new ShellProperty<ulong?>();
    }

    public class ShellProperty<T>
    {
        public T Value { get; }
    }
}
