// Stands in for XNA's Microsoft.Xna.Framework.Storage.StorageDevice: the storage device is a
// folder on the local disk, and no device chooser is shown.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// One player's storage device. Each Begin call completes on the calling thread, running its
    /// callback before it returns, so the callback may touch game state as the game's code does.
    /// </summary>
    public sealed class StorageDevice
    {
        /// <summary>
        /// The folder that holds every device's containers, read when a device is selected. By
        /// default "SavedGames" in the user's local application data folder, created if it is missing.
        /// </summary>
        public static string RootFolder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames");

        private readonly PlayerIndex player;
        private readonly string folder;

        private StorageDevice(PlayerIndex player, string folder)
        {
            this.player = player;
            this.folder = folder;
        }

        /// <summary>
        /// Selects RootFolder as the player's device, creating it if missing.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            Directory.CreateDirectory(RootFolder);
            return StorageResult.Complete(new StorageDevice(player, RootFolder), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((StorageResult)result).Value;
        }

        /// <summary>
        /// False once the device's folder is gone.
        /// </summary>
        public bool IsConnected
        {
            get { return Directory.Exists(folder); }
        }

        /// <summary>
        /// Bytes free to the user on the drive that holds the device's folder.
        /// </summary>
        public long FreeSpace
        {
            get { return new DriveInfo(folder).AvailableFreeSpace; }
        }

        /// <summary>
        /// Opens the container named displayName for this device's player: the folder
        /// RootFolder/displayName/Player&lt;index&gt;, created if missing.
        /// </summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string path = Path.Combine(folder, displayName, "Player" + player);
            Directory.CreateDirectory(path);
            return StorageResult.Complete(new StorageContainer(path), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((StorageResult)result).Value;
        }
    }

    /// <summary>
    /// A finished operation: its value is ready before the result is handed out.
    /// </summary>
    internal sealed class StorageResult : IAsyncResult
    {
        private ManualResetEvent waitHandle;

        private StorageResult(object value, object state)
        {
            Value = value;
            AsyncState = state;
        }

        internal object Value { get; }

        public object AsyncState { get; }

        public bool IsCompleted
        {
            get { return true; }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return waitHandle ??= new ManualResetEvent(true); }
        }

        /// <summary>
        /// Wraps value as a finished result and runs callback with it.
        /// </summary>
        internal static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            var result = new StorageResult(value, state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }
    }
}
