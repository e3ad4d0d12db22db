using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Games saved as binary files under Application.persistentDataPath, one per filename (a key
    /// such as the continue game or an undo point): prefix + filename + suffix from GameConstants.
    /// Finished games are kept the same way for statistics. A failed read, write or load is logged
    /// and answers null or false.
    /// </summary>
    public static class GameSerializer
    {
        private static string _folder;

        /// <summary>
        /// Application.persistentDataPath, kept once read on the main thread, so that paths can be
        /// built off it (UndoManager deletes undo files from a worker thread).
        /// </summary>
        private static string Folder
        {
            get
            {
                if (_folder == null)
                {
                    _folder = Application.persistentDataPath;
                }
                return _folder;
            }
        }

        private static string GetSavePath(string filename)
        {
            return Path.Combine(Folder, GameConstants.SaveGameFilenamePrefix + filename + GameConstants.SaveGameSuffix);
        }

        /// <summary>
        /// The engine's selector with nothing to skip, so the Random generators the game holds are
        /// written field by field.
        /// </summary>
        private static BinaryFormatter CreateFormatter()
        {
            return new BinaryFormatter(new SerializationHelper.SkippingSurrogateSelector(new Type[0]), new StreamingContext(StreamingContextStates.File));
        }

        /// <summary>
        /// With flushToDisk the file is forced out to the disk before this returns.
        /// </summary>
        public static bool SaveGame(Game game, string filename, bool flushToDisk = false)
        {
            byte[] data;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    CreateFormatter().Serialize(stream, game);
                    data = stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error serializing game for " + filename);
                Debug.LogException(ex);
                return false;
            }
            return WriteGameData(filename, data, flushToDisk);
        }

        public static Game LoadGame(string filename)
        {
            byte[] data = ReadGameData(filename);
            if (data != null)
            {
                try
                {
                    using (MemoryStream stream = new MemoryStream(data))
                    {
                        return (Game)CreateFormatter().Deserialize(stream);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error loading game from " + filename);
                    Debug.LogException(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// The saved bytes, or null when there is no such file or it cannot be read.
        /// </summary>
        public static byte[] ReadGameData(string filename)
        {
            string path = GetSavePath(filename);
            try
            {
                if (File.Exists(path))
                {
                    return File.ReadAllBytes(path);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error reading " + path);
                Debug.LogException(ex);
            }
            return null;
        }

        public static bool WriteGameData(string filename, byte[] data, bool flushToDisk = false)
        {
            string path = GetSavePath(filename);
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    stream.Write(data, 0, data.Length);
                    if (flushToDisk)
                    {
                        stream.Flush(true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError("Error writing " + path);
                Debug.LogException(ex);
                return false;
            }
        }

        public static bool DoesSaveFilenameExist(string filename)
        {
            return File.Exists(GetSavePath(filename));
        }

        public static void DeleteSaveFilename(string filename)
        {
            File.Delete(GetSavePath(filename));
        }

        public static bool HasContinue()
        {
            return DoesSaveFilenameExist(GameConstants.ContinueFilename);
        }

        public static Game LoadContinue()
        {
            return LoadGame(GameConstants.ContinueFilename);
        }

        public static void RemoveContinue()
        {
            DeleteSaveFilename(GameConstants.ContinueFilename);
        }

        /// <summary>
        /// Keeps the finished game under a filename of its own, the end-game prefix and the time.
        /// </summary>
        public static void SaveForFutureStatistics(Game game)
        {
            SaveGame(game, GameConstants.EndGameFilenamePrefix + DateTime.UtcNow.Ticks);
        }

        /// <summary>
        /// Whether a finished game has been kept for statistics.
        /// </summary>
        public static bool HasPastGames()
        {
            return Directory.GetFiles(Folder, GameConstants.SaveGameFilenamePrefix + GameConstants.EndGameFilenamePrefix + "*" + GameConstants.SaveGameSuffix).Length > 0;
        }

        public static string GetLogFilePath()
        {
            return Path.Combine(Folder, GameConstants.LogFilename);
        }

        /// <summary>
        /// Deletes the game log and its copy, so the log of the next game starts empty.
        /// </summary>
        public static void RemoveMultiplayerDebugLogs()
        {
            File.Delete(GetLogFilePath());
            File.Delete(Path.Combine(Folder, GameConstants.LogCopyFilename));
        }
    }
}
