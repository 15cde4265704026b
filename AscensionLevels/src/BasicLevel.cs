/*
 * Holds the data types for a level at two stages. LightweightLevel and LightweightLevelFlavour are
 * plain shapes that LevelManager fills with XmlSerializer, one from each levelN.xml and a list
 * from levelflavours.xml. BasicLevel is the loaded form, holding parsed encounters, Texture2D
 * backgrounds and a Song. LevelManager builds a BasicLevel by pairing a level's lightweight
 * encounters with the flavour at the same index.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Ascension.Levels
{
    public class BasicLevel 
    {
        private int levelIndex;
        private List<Texture2D> levelTextures = new List<Texture2D>();
        private List<Encounter> enemyEncounters = new List<Encounter>();
        private Song bgmTrack;

        #region GET/SET
        public int LevelIndex
        {
            get { return levelIndex; }
            set { levelIndex = value; }
        }
        
        public List<Texture2D> LevelTextures
        {
            get { return levelTextures; }
            set { levelTextures = value; }
        }
        
        public List<Encounter> EnemyEncounters
        {
            get { return enemyEncounters; }
            set { enemyEncounters = value; }
        }

        public Song BgmTrack
        {
            get { return bgmTrack; }
            set { bgmTrack = value; }
        }
        #endregion

        /// <summary>
        /// Copies the encounter and texture entries into the level's own lists instead of keeping
        /// the caller's lists. Clearing and refilling EnemyEncounters, as LevelManager does on
        /// every level reload, therefore leaves the passed-in lists untouched.
        /// </summary>
        public BasicLevel(List<Encounter> encounters, List<Texture2D> texturesToUse, Song bgMusicToUse, int level)
        {
            enemyEncounters.AddRange(encounters);
            levelTextures.AddRange(texturesToUse);
            bgmTrack = bgMusicToUse;
            levelIndex = level;
        }

        public BasicLevel()
        {

        }
    }

    public struct LightweightLevel
    {
        /// <summary>
        /// Because this is a struct, copying a LightweightLevel copies only the reference to this
        /// list, so all copies share the same encounter entries.
        /// </summary>
        private List<LightweightEncounter> encounters;

        public List<LightweightEncounter> Encounters
        {
            get { return encounters; }
            set { encounters = value; }
        }
       
        public LightweightLevel(List<LightweightEncounter> theEncounters)
        {
            this.encounters = theEncounters;
        }
        
    }

    public struct LightweightLevelFlavour
    {
        /// <summary>
        /// Each path is passed to ContentManager.Load&lt;Texture2D&gt;, and the textures load in
        /// the listed order.
        /// </summary>
        List<string> texturePaths;
        string backgroundMusicPath;

        public List<string> TexturePaths
        {
            get { return texturePaths; }
            set { texturePaths = value; }
        }

        public string BackgroundMusicPath
        {
            get { return backgroundMusicPath; }
            set { backgroundMusicPath = value; }
        }

        public LightweightLevelFlavour(List<string> theTexturePaths, string theBackgroundMusicPath)
        {
            this.texturePaths = theTexturePaths;
            this.backgroundMusicPath = theBackgroundMusicPath;
        }

    }
}
