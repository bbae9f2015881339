/*
 * Holds one player's saved progress and settings: a LevelState for each entry in
 * LevelSelectScene.levels, plus an options byte that packs control scheme, vibration and UI size.
 * The option setters also push each value into the player's input or the UI, so the constructor's
 * SetDefault relies on owner already being assigned. Save and Load open the "HeroesOfHat" storage
 * container asynchronously, write or read a fixed binary layout, and report success through the
 * callback. Collect and Finish change progress only in memory.
 */
using System;
using System.IO;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Menu;
using HeroesOfHat.UI;
using HeroesOfHat.Users;
using HeroesOfHat.Users.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace HeroesOfHat.StateManagement
{
    public class GameState
    {
        /// <summary>
        /// Per-level record. Bits 0–2 of flags mark collected pages, bit 7 marks hardcore, and time
        /// holds the best finish in milliseconds, with 0 meaning none.
        /// </summary>
        public struct LevelState
        {
            internal byte flags;
            public long time;

            public bool this[int i]
            {
                get
                {
                    // Reads bit i of flags; page 1 is mask 2.
                    return (flags & 1 << i) != 0;
                }
                set
                {
                    // Setting only ever turns a bit on. Assigning false leaves the flag unchanged,
                    // so pages are cleared only by Clear.
                    if (value)
                    {
                        flags |= (byte)(1 << i);
                    }
                }
            }

            public int Count
            {
                get
                {
                    int count = 0;
                    // Checks masks 1, 2 and 4 only, so higher bits such as hardcore never count;
                    // flags 0b10000101 gives 2.
                    for (int flag = 1; flag < 1 << 3; flag <<= 1)
                    {
                        if ((flags & flag) != 0)
                        {
                            count++;
                        }
                    }
                    return count;
                }
            }

            public string FormatTime()
            {
                // m is in tenths of a second. Example: 83,450 ms gives m 834, min 1, sec 23 and
                // tenth 4, formatted "1:23.4". Values above 60000 are clamped to 59999, which
                // shows as "99:59.9".
                long m = time / 100;
                if (m > 60000)
                {
                    m = 59999;
                }
                long min = m / 600;
                long sec = (m / 10) % 60;
                // Seconds under 10 get a leading zero, so 605 tenths formats as "1:00.5".
                return min + ":" + (sec > 9 ? "" : "0") + sec + "." + m % 10;
            }

            public bool Hardcore
            {
                get
                {
                    return (flags & 1 << 7) != 0;
                }
                set
                {
                    if (value)
                    {
                        // Like the indexer, this only sets; Hardcore returns to false only through
                        // Clear.
                        flags |= 1 << 7;
                    }
                }
            }
        }

        private static readonly string SAVE_FILE_NAME = "hoh.sav";

        /// <summary>
        /// The length equals the level count, which fixes the save file at 9 bytes per level plus
        /// one options byte.
        /// </summary>
        private LevelState[] levelData = new LevelState[LevelSelectScene.levels.Length];
        private Player owner;
        /// <summary>
        /// Bits 0–1 hold movement, 2–3 vibration and 4–5 UI size; each setter clears only its own
        /// two bits with a mask before OR-ing in the new value.
        /// </summary>
        private byte options;
        public ControlScheme Movement
        {
            get
            {
                return (ControlScheme)(options & 3);
            }
            set
            {
                // 0xFC clears bits 0–1; for example, options 0b00100110 set to scheme 1 becomes
                // 0b00100101.
                options &= 0xFC;
                options |= (byte)value;
                owner.Input.SetLayout(value);
            }
        }
        public UIManager.UISize UISize
        {
            get
            {
                return (UIManager.UISize)((options >> 4) & 3);
            }
            set
            {
                options &= 0xCF;
                options |= (byte)((int)value << 4);
                UIManager.UISizeLevel = value;
            }
        }
        public UserInput.VibrationLevel Vibration
        {
            get
            {
                return (UserInput.VibrationLevel)((options >> 2) & 3);
            }
            set
            {
                options &= 0xF3;
                options |= (byte)((int)value << 2);
                owner.Input.UpdateVibrationScaleSilent(value);
            }
        }

        /// <summary>
        /// LevelState is a struct, so these indexers return copies; changing the result does not
        /// change the stored data.
        /// </summary>
        public LevelState this[Type levelType]
        {
            get
            {
                return levelData[LevelSelectScene.levelIndex(levelType)];
            }
        }
        public LevelState this[int index]
        {
            get
            {
                return levelData[index];
            }
        }

        public GameState(Player p)
        {
            owner = p;
            SetDefault();
        }

        public bool Collected(GamePlayScene level, int pageno)
        {
            return levelData[LevelSelectScene.levelIndex(level.GetType())][pageno];
        }

        public void Collect(GamePlayScene level, int pageno)
        {
            // Writes through the array element itself, so the change sticks, unlike an assignment
            // through the indexers.
            levelData[LevelSelectScene.levelIndex(level.GetType())][pageno] = true;
        }

        public void Finish(GamePlayScene level, long millis, bool hardcore)
        {
            int sceneIndex = LevelSelectScene.levelIndex(level.GetType());
            // Keeps the fastest time, and 0 counts as no record, so any first finish is stored.
            // Example: a stored 90,000 is replaced by 85,000 but not by 95,000.
            if (levelData[sceneIndex].time == 0 || millis < levelData[sceneIndex].time)
            {
                levelData[sceneIndex].time = millis;
            }
            // Only sets the bit, so a normal finish after a hardcore one leaves Hardcore true.
            levelData[sceneIndex].Hardcore = hardcore;
        }
        public void Save(Action<bool> cb)
        {
            // Reports failure before touching storage when there is no device, the device is
            // disconnected, or it has under 1024 bytes free.
            if (owner.StorageDevice == null || !owner.StorageDevice.IsConnected
                || owner.StorageDevice.FreeSpace < 1024)
            {
                cb.Invoke(false);
                return;
            }

            owner.StorageDevice.BeginOpenContainer("HeroesOfHat", delegate(IAsyncResult result)
            {
                StorageContainer container = null;
                try
                {
                    container = owner.StorageDevice.EndOpenContainer(result);
                    if (container.FileExists(SAVE_FILE_NAME))
                    {
                        // Any existing save is deleted first so the new file is written from
                        // scratch.
                        container.DeleteFile(SAVE_FILE_NAME);
                    }
                    using (var stream = container.CreateFile(SAVE_FILE_NAME))
                    using (var writer = new BinaryWriter(stream))
                    {
                        // Each level is written as its flags byte and then its 8-byte time, and
                        // the options byte comes last. Load reads in the same order, so any layout
                        // change must be mirrored there.
                        for (int i = 0; i < levelData.Length; i++)
                        {
                            writer.Write(levelData[i].flags);
                            writer.Write(levelData[i].time);
                        }
                        writer.Write(options);
                    }
                    container.Dispose();
                    cb.Invoke(true);
                }
                catch
                {
                    // Any exception while opening or writing disposes the container if it was
                    // obtained and reports false.
                    if (container != null)
                    {
                        container.Dispose();
                    }
                    cb.Invoke(false);
                }
            }, null);
        }

        public void Load(Action<bool> cb)
        {
            if (owner.StorageDevice == null || !owner.StorageDevice.IsConnected)
            {
                cb.Invoke(false);
                return;
            }

            owner.StorageDevice.BeginOpenContainer("HeroesOfHat", delegate(IAsyncResult result)
            {
                StorageContainer container = null;
                try
                {
                    container = owner.StorageDevice.EndOpenContainer(result);
                    if (!container.FileExists(SAVE_FILE_NAME))
                    {
                        container.Dispose();
                        cb.Invoke(false);
                        return;
                    }
                    using (var stream = container.OpenFile(SAVE_FILE_NAME, FileMode.Open, FileAccess.Read))
                    using (var reader = new BinaryReader(stream))
                    {
                        for (int i = 0; i < levelData.Length; i++)
                        {
                            levelData[i].flags = reader.ReadByte();
                            levelData[i].time = reader.ReadInt64();
                        }
                        options = reader.ReadByte();
                        // Self-assignment runs each setter, so the loaded options reach the input
                        // layout, the vibration scale and the UI size.
                        Movement = Movement;
                        UISize = UISize;
                        Vibration = Vibration;
                    }
                    container.Dispose();
                    cb.Invoke(true);
                }
                catch
                {
                    if (container != null)
                    {
                        container.Dispose();
                    }
                    cb.Invoke(false);
                }
            }, null);
        }

        internal void SetDefault()
        {
            Movement = ControlScheme.Default;
            UISize = UIManager.UISize.medium;
            Vibration = UserInput.VibrationLevel.high;
        }

        internal void Clear()
        {
            for (int i = 0; i < levelData.Length; i++)
            {
                // A default LevelState has flags 0 and time 0: no pages, not hardcore and no best
                // time.
                levelData[i] = new LevelState();
            }
            SetDefault();
        }
    }
}
