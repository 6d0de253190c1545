// Stand-in for PCLStorage (FileSystem, IFolder, IFile, PortablePath, CreationCollisionOption, FileAccess):
// only the members the app calls, over real folders and files. LocalStorage is the device's app-data
// folder (Android.Content.Context.AppDataDir), created if missing.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName = 0,
        ReplaceExisting = 1,
        FailIfExists = 2,
        OpenIfExists = 3,
    }

    public enum FileAccess
    {
        Read = 0,
        ReadAndWrite = 1,
    }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default);
    }

    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class PortablePath
    {
        public static string Combine(params string[] paths)
        {
            return System.IO.Path.Combine(paths);
        }
    }

    public class FileSystem : IFileSystem
    {
        public static IFileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get
            {
                Directory.CreateDirectory(Android.Content.Context.AppDataDir);
                return new LocalFolder(Android.Content.Context.AppDataDir);
            }
        }
    }

    class LocalFolder : IFolder
    {
        public LocalFolder(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            string path = PathFor(desiredName, option, Directory.Exists);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            string path = PathFor(desiredName, option, File.Exists);
            if (option != CreationCollisionOption.OpenIfExists || !File.Exists(path))
                File.Create(path).Dispose();
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        /// <summary>The path for a new entry named desiredName under the collision rule.</summary>
        string PathFor(string desiredName, CreationCollisionOption option, Func<string, bool> exists)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            if (!exists(path))
                return path;
            if (option == CreationCollisionOption.FailIfExists)
                throw new IOException("Already exists: " + path);
            if (option != CreationCollisionOption.GenerateUniqueName)
                return path;
            string stem = System.IO.Path.GetFileNameWithoutExtension(desiredName), ext = System.IO.Path.GetExtension(desiredName);
            for (int i = 2; ; i++)
            {
                path = System.IO.Path.Combine(Path, stem + " (" + i + ")" + ext);
                if (!exists(path))
                    return path;
            }
        }
    }

    class LocalFile : IFile
    {
        public LocalFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default)
        {
            Stream stream = fileAccess == FileAccess.Read
                ? new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(Path, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite);
            return Task.FromResult(stream);
        }
    }
}
