/*
 * Keeps the game settings and the hi-score table, read at start from XML files in the chosen
 * storage device's container and written back there by saveSettings and saveHiScores. Without a
 * device, or once useDevice has been cleared, the values live in memory only.
 */
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

namespace Equitunes
{
    public class StorageManager
    {
        const string CONTAINER_NAME = "Equitunes";
        const string SETTINGS_FILE = "settings.xml";
        const string HISCORES_FILE = "hiscores.xml";

        /// <summary>
        /// Two difficulty pages of 11 slots: the main game, then time-trial levels 1-10.
        /// </summary>
        const int SCORES_PER_PAGE = 11;
        const int SCORES = SCORES_PER_PAGE * 2;

        public struct GameSettings
        {
            public int difficulty;
            public int musicVolume;
            public int fxVolume;
            public int vibrationIntensity;
            public bool backgroundFX;
            public bool showCpuBG;
        }

        public struct HighScoreData
        {
            public string[] PlayerName;
            public int[] Score;
        }

        StorageDevice storageDevice;

        /// <summary>
        /// True when a device was given; cleared when it goes missing, and nothing is written
        /// after that.
        /// </summary>
        public bool useDevice;

        public GameSettings gameSettings;
        public HighScoreData hiScoreData;

        public StorageManager(StorageDevice storageDevice)
        {
            this.storageDevice = storageDevice;
            useDevice = storageDevice != null;

            gameSettings.musicVolume = 10;
            gameSettings.fxVolume = 10;
            gameSettings.vibrationIntensity = 5;
            gameSettings.backgroundFX = true;

            hiScoreData.PlayerName = new string[SCORES];
            hiScoreData.Score = new int[SCORES];
            for (int i = 0; i < SCORES; i++)
                hiScoreData.PlayerName[i] = string.Empty;

            if (useDevice)
            {
                gameSettings = load<GameSettings>(SETTINGS_FILE, gameSettings);
                hiScoreData = load<HighScoreData>(HISCORES_FILE, hiScoreData);
            }
        }

        public int getScoreOffset(int page)
        {
            return SCORES_PER_PAGE * page;
        }

        public void saveSettings()
        {
            save(SETTINGS_FILE, gameSettings);
        }

        public void saveHiScores()
        {
            save(HISCORES_FILE, hiScoreData);
        }

        T load<T>(string fileName, T defaultValue)
        {
            using (StorageContainer container = storageDevice.OpenContainer(CONTAINER_NAME))
            {
                string path = Path.Combine(container.Path, fileName);
                if (!File.Exists(path))
                    return defaultValue;

                using (FileStream stream = File.OpenRead(path))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        void save<T>(string fileName, T data)
        {
            if (!useDevice || !storageDevice.IsConnected)
                return;

            using (StorageContainer container = storageDevice.OpenContainer(CONTAINER_NAME))
            using (FileStream stream = File.Create(Path.Combine(container.Path, fileName)))
                new XmlSerializer(typeof(T)).Serialize(stream, data);
        }
    }
}
