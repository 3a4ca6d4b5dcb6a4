// Replacement of the maker's device SDK (Velvetra.Device.Engine): file managers, working for real under Application.persistentDataPath.
using System.IO;
using UnityEngine;
using Velvetra.Device.Engine.IO;

namespace Velvetra.Device.Engine.IO
{
    public delegate void LoadFileCompleted(object sender, LoadFileArgs e);
    public delegate void SaveFileCompleted(object sender, SaveFileArgs e);

    public class LoadFileArgs
    {
        public string FileName { get; set; }
        // The file's bytes; null when the file does not exist.
        public byte[] FileStream { get; set; }
    }

    public class SaveFileArgs
    {
        public string FileName { get; set; }
    }

    public interface IFileManager
    {
        event LoadFileCompleted OnLoadFileCompleted;
        event SaveFileCompleted OnSaveFileCompleted;
        void LoadAsync(string name);
        void SaveAsync(string name, byte[] data);
    }
}

namespace Velvetra.Device.Engine.Unity.IO
{
    // Synchronous: each completion event is raised before LoadAsync/SaveAsync returns.
    public class FileManager : IFileManager
    {
        public event LoadFileCompleted OnLoadFileCompleted;
        public event SaveFileCompleted OnSaveFileCompleted;

        public FileManager(string productKey, MonoBehaviour owner, int deviceTypeCode)
        {
        }

        public void LoadAsync(string name)
        {
            string path = Path.Combine(Application.persistentDataPath, name);
            byte[] bytes = File.Exists(path) ? File.ReadAllBytes(path) : null;
            if (OnLoadFileCompleted != null)
            {
                OnLoadFileCompleted(this, new LoadFileArgs { FileName = name, FileStream = bytes });
            }
        }

        public void SaveAsync(string name, byte[] data)
        {
            string path = Path.Combine(Application.persistentDataPath, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            if (OnSaveFileCompleted != null)
            {
                OnSaveFileCompleted(this, new SaveFileArgs { FileName = name });
            }
        }
    }

    // The web build's file manager (the one used, as DeviceTypeCode is 1); here it keeps files the same way.
    public class FileManagerWeb : FileManager
    {
        public FileManagerWeb(string productKey, MonoBehaviour owner, int deviceTypeCode)
            : base(productKey, owner, deviceTypeCode)
        {
        }
    }
}
