// Stands in for the EasyPak library: a ContentManager that reads each asset's .xnb bytes out of one
// pak file instead of loose files.
//
// Pak layout, little-endian; "string" is .NET BinaryWriter.Write(string): 7-bit-encoded byte length +
// UTF-8:
//     4 bytes  magic "EPAK" (ASCII)
//     int32    entryCount
//     entryCount times:
//         string  name     the asset name exactly as the game passes it to Load, with '/' separators,
//                          no root directory and no ".xnb", case kept: e.g. "Models/arrow",
//                          "Textures/Menu/HighResMenu/Forest level art"; unique
//         int32   offset   of the entry's data, in bytes from the start of the pak file
//         int32   length   of the entry's data in bytes
//     then the entries' data: each one the complete bytes of the asset's .xnb file
// The pak is opened through TitleContainer.OpenStream, so its path is relative to the application's
// directory (the game passes "Content/content.pak"); RootDirectory plays no part in the lookup.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace EasyPak
{
    /// <summary>
    /// Loads content out of the pak file described at the top of this file.
    /// </summary>
    public class PakContentManager : ContentManager
    {
        private readonly string pakFile;
        private readonly Dictionary<string, (int Offset, int Length)> entries = new Dictionary<string, (int, int)>();

        /// <summary>
        /// Reads the pak's table of entries; the data is read when an asset is loaded.
        /// </summary>
        public PakContentManager(IServiceProvider services, string pakFile)
            : base(services)
        {
            this.pakFile = pakFile;
            using (BinaryReader reader = new BinaryReader(TitleContainer.OpenStream(pakFile)))
            {
                if (new string(reader.ReadChars(4)) != "EPAK")
                {
                    throw new ContentLoadException(pakFile + " is not a pak file.");
                }

                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string name = reader.ReadString();
                    int offset = reader.ReadInt32();
                    entries.Add(name, (offset, reader.ReadInt32()));
                }
            }
        }

        /// <summary>
        /// The asset's .xnb bytes from the pak; the name's backslashes count as '/'.
        /// </summary>
        protected override Stream OpenStream(string assetName)
        {
            if (!entries.TryGetValue(assetName.Replace('\\', '/'), out (int Offset, int Length) entry))
            {
                throw new ContentLoadException("The asset " + assetName + " is not in " + pakFile + ".");
            }

            byte[] data = new byte[entry.Length];
            using (Stream pak = TitleContainer.OpenStream(pakFile))
            {
                pak.Seek(entry.Offset, SeekOrigin.Begin);
                pak.ReadExactly(data);
            }

            return new MemoryStream(data);
        }
    }
}
