/*
 * Runs level progression. LoadContent reads the level flavours and builds one BasicLevel per
 * levelN.xml. Reset, GoToNextLevel and ContinueLevelAfterDefeat then call LoadLevelParameters,
 * which refreshes the current level's encounters and points the UpdateLevel and Draw delegates at
 * the methods for the static GameType. Update only invokes UpdateLevel, so that delegate works as
 * a state machine: a campaign level moves from introduction to timed encounter release, then boss
 * intro, boss and ending, and LevelStatus exposes the phase. Enemies are released through the
 * static GameObjectManager, and bosses are created through BossFactory.TheFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Ascension.GameObjects;
using Ascension.GameObjects.Enemies;
using Ascension.GameObjects.Enemies.Boss;
using Ascension;
using GameLibrary.Options;
namespace Ascension.Levels
{
    public class LevelManager
    {
        /// <summary>
        /// The file must list at least TOTAL_LEVELS flavours, because levels read it by their level
        /// number.
        /// </summary>
        private const string LEVEL_FLAVOUR = @"Levels\levelflavours.xml";
        private const int TOTAL_LEVELS = 4;
        private const int INTRO_DELAY = 2000;
        private const int MAX_DELAY = 7;
        private const int MAX_ENEMIES_PER_ENCOUNTER = 6;
        private const int BUTTON_DIMENSION = 64;
        public enum LevelState
        {
            INTRODUCING, STANDARD, BOSS_INCOMING, BOSS, FINAL_BOSS, FINAL_BOSS_PT_2, ENDING, CLEAR
        };
        private LevelState theState;
        /// <summary>
        /// Static, so one gameplay style is shared by every LevelManager. Set it before
        /// LoadLevelParameters runs, because its switch picks the update and draw methods from this
        /// value.
        /// </summary>
        internal static OptionSettings.GameplayStyle gameType;
         
        private delegate void UpdateLevelState(GameTime gameTime);
        /// <summary>
        /// Holds the current phase's update method, and each phase method reassigns it to move on.
        /// It stays null until LoadLevelParameters has run, so Update must not be called before
        /// Reset, GoToNextLevel or ContinueLevelAfterDefeat.
        /// </summary>
        private UpdateLevelState UpdateLevel;

        public delegate void DrawHandler(SpriteBatch spriteBatch);

        private Tutorial theTutorial;
        private Endless theEndless;

        public BackgroundManager backGroundManager;

        private ContentManager localManager;
        private static Random theRandom;

        /// <summary>
        /// Not cleared between encounters, so each EncounterIndex is a time measured from when the
        /// level was loaded, not from the previous encounter.
        /// </summary>
        private int delayUntilNextSet;
        private int currentLevel, currentEncounter;
        public LevelState LevelStatus
        {
            get { return theState; }
        }
       
        internal List<BasicLevel> listOfLevels = new List<BasicLevel>();
        private List<EnemyObject> enemiesToRelease = new List<EnemyObject>();
        private List<LightweightLevelFlavour> levelFlavours = new List<LightweightLevelFlavour>();

        public static OptionSettings.GameplayStyle GameType
        {
            get { return LevelManager.gameType; }
            set { LevelManager.gameType = value; }
        }
        public List<BasicLevel> ListOfLevels
        {
            get { return listOfLevels; }
        }
        public int CurrentLevel
        {
            get { return currentLevel; }
        }
        /// <summary>
        /// Set by LoadLevelParameters to the current level's song in campaign play, or to the
        /// Endless song.
        /// </summary>
        public Song trackToSet;
        public LevelManager()
        {
            backGroundManager = new BackgroundManager();
            // The Random is static but recreated by every constructor. Here it only picks a
            // background set for the tutorial.
            theRandom = new Random();
        }

        public void Update(GameTime gameTime)
        {
            UpdateLevel(gameTime);
        }

        #region UPDATE METHODS

        private int introTicker = 0;

        private void UpdateIntroduction(GameTime gameTime)
        {
            theState = LevelState.INTRODUCING;
            // Adds only the milliseconds component of the frame time, which equals the whole frame
            // for frames shorter than one second.
            introTicker += gameTime.ElapsedGameTime.Milliseconds;
           
            // Once more than INTRO_DELAY has passed, the ticker is cleared for the next level and
            // encounter release starts on the following frame.
            if (introTicker > INTRO_DELAY)
            {
                introTicker = 0;
                UpdateLevel = UpdateStandard;
            }
        }

        private int currentDelay = 0;
        private bool waitingForEncounter = false;

        private void UpdateStandard(GameTime gameTime)
        {
            theState = LevelState.STANDARD;

            // we have gone through the whole level - boss now.
            if (currentEncounter >= listOfLevels[currentLevel].EnemyEncounters.Count)
            {
                // This check runs before EnemyEncounters is indexed, so a level with no encounters
                // goes straight to the boss intro instead of throwing.
                theState = LevelState.BOSS_INCOMING;
                UpdateLevel = UpdateBossIntro;
                return;
            }

            delayUntilNextSet += gameTime.ElapsedGameTime.Milliseconds;

            // if there are no enemies in the level, add some right away!
            if (GameObjectManager.EnemyObjects.Count == 0)            
                delayUntilNextSet = listOfLevels[currentLevel].EnemyEncounters[currentEncounter].EncounterIndex * 1000;
            

            // Example with encounters at 5 and 12 seconds: the first is released at 5000 ms and
            // the second at 12000 ms. If the screen empties at 7000 ms, the delay jumps to 12000
            // and the second goes out this frame. At most one encounter is released per frame.
            if (delayUntilNextSet >= listOfLevels[currentLevel].EnemyEncounters[currentEncounter].EncounterIndex * 1000) // took longer than the designated time to get that far
            {
                GameObjectManager.ReleaseTheHounds(listOfLevels[currentLevel].EnemyEncounters[currentEncounter].Enemies);
                BackgroundManager.ScrollSpeed newScrollSpeed = listOfLevels[currentLevel].EnemyEncounters[currentEncounter].ScreenSpeed;

                
                // Enum values compare by their numbers, so each encounter moves the scroll at most
                // one step. The stop call runs only when STOPPED is requested and already equals
                // the current style.
                if (newScrollSpeed > backGroundManager.CurrentScrollStyle) // increase the flow
                    backGroundManager.ScrollFaster();
                else if (newScrollSpeed < backGroundManager.CurrentScrollStyle) // slow the flow
                    backGroundManager.ScrollSlower();
                else if (newScrollSpeed == BackgroundManager.ScrollSpeed.STOPPED)
                    backGroundManager.ScrollStop();

                // Advancing after the release makes the next frame test the following encounter,
                // or the boss check once the list is exhausted.
                currentEncounter++;
            }
            
        }

        private void UpdateStandardEndless(GameTime gameTime)
        {
            theState = LevelState.STANDARD;
            theEndless.Update(gameTime);
                  
        }

        private void UpdateBossIntro(GameTime gameTime)
        {
            // The boss is not created while any enemy from the encounters remains.
            if (GameObjectManager.EnemyObjects.Count > 0)
                return;

            if (HasMoreLevels())
            {
                // The level index is cast to the boss enum, so level 0 gets the boss whose
                // underlying value is 0. The last level, index 3 of four, takes the FINAL_BOSS
                // branch instead.
                BossFactory.TheFactory.CreateBoss((BossFactory.BossType)currentLevel);
            }
            else
            {
                //update / create the final boss
                BossFactory.TheFactory.CreateBoss(BossFactory.BossType.FINAL_BOSS);
            }

            theState = LevelState.BOSS_INCOMING;
            UpdateLevel = UpdateBoss;
        }

        private void UpdateBoss(GameTime gameTime)
        {
            // NONE switches to UpdateEnding, which sets ENDING from the next frame on. The other
            // styles only relabel LevelStatus.
            switch (BossFactory.TheFactory.BossIsActive)
            {
                case BossFactory.BossStyle.NONE:
                    UpdateLevel = UpdateEnding;
                    break;
                case BossFactory.BossStyle.STANDARD:
                    theState = LevelState.BOSS;
                    break;
                case BossFactory.BossStyle.FINAL_PHASE_ONE:
                    theState = LevelState.FINAL_BOSS;
                    break;
                case BossFactory.BossStyle.FINAL_PHASE_TWO:
                    theState = LevelState.FINAL_BOSS_PT_2;
                    break;
                default:
                    break;
            }
        }

        private void UpdateEnding(GameTime gameTime)
        {
            theState = LevelState.ENDING;
        }

        
        #endregion
       
        #region DRAW METHODS

        private void DrawStandardAndEndless(SpriteBatch spriteBatch)
        {
            backGroundManager.Draw(spriteBatch);
        }

        private void DrawTutorial(SpriteBatch spriteBatch)
        {
            backGroundManager.Draw(spriteBatch);

            #region DRAW BUTTONS

            Rectangle safeArea = BackgroundManager.graphicsDevice.Viewport.TitleSafeArea;
            // The buttons stack downward from the safe area's vertical centre, 20 px in from its
            // left edge, each 64 px square and starting at the previous one's bottom. With a
            // centre Y of 360 their tops are at 360, 424, 488 and 552.
            Rectangle idealButtonA  = new Rectangle(safeArea.Left + 20, BackgroundManager.graphicsDevice.Viewport.TitleSafeArea.Center.Y,
                BUTTON_DIMENSION, BUTTON_DIMENSION);
            Rectangle idealButtonB = new Rectangle(idealButtonA.Left, idealButtonA.Bottom, BUTTON_DIMENSION, BUTTON_DIMENSION);
            Rectangle idealButtonX = new Rectangle(idealButtonB.Left, idealButtonB.Bottom, BUTTON_DIMENSION, BUTTON_DIMENSION);
            Rectangle idealButtonY = new Rectangle(idealButtonX.Left, idealButtonX.Bottom, BUTTON_DIMENSION, BUTTON_DIMENSION);

            spriteBatch.Draw(Tutorial.buttonA, idealButtonA, Color.White);
            spriteBatch.Draw(Tutorial.buttonB, idealButtonB, Color.White);
            spriteBatch.Draw(Tutorial.buttonX, idealButtonX, Color.White);
            spriteBatch.Draw(Tutorial.buttonY, idealButtonY, Color.White);

            // The height of one string is reused for all four labels. Each label is placed 20 px
            // right of its button and centred vertically on it.
            float fontYDimension = Tutorial.tutFont.MeasureString(Tutorial.NEXT).Y;
            spriteBatch.DrawString(Tutorial.tutFont, Tutorial.NEXT, new Vector2(idealButtonA.Right + 20, idealButtonA.Center.Y - (int)(fontYDimension / 2)), Color.Green);
            spriteBatch.DrawString(Tutorial.tutFont, Tutorial.BACK, new Vector2(idealButtonB.Right + 20, idealButtonB.Center.Y - (int)(fontYDimension / 2)), Color.Red);
            spriteBatch.DrawString(Tutorial.tutFont, Tutorial.TARGETS, new Vector2(idealButtonX.Right + 20, idealButtonX.Center.Y - (int)(fontYDimension / 2)), Color.Blue);
            spriteBatch.DrawString(Tutorial.tutFont, Tutorial.EXIT, new Vector2(idealButtonY.Right + 20, idealButtonY.Center.Y - (int)(fontYDimension/2)), Color.Yellow);

            if (theTutorial.CurrentTutorial != string.Empty)
            {
                Vector2 tutorialTextSize = Tutorial.tutFont.MeasureString(theTutorial.CurrentTutorial);
                // The box is 1.2 times the text size and shifted left by half the text width plus
                // 10 percent of it, so it stays centred. Text of 200×30 gives a 240×36 box that
                // starts 120 px left of the safe area's centre X, with a Y of three quarters of
                // the safe area's height.
                Rectangle tutorialRect = new Rectangle((int)(BackgroundManager.graphicsDevice.Viewport.TitleSafeArea.Center.X - tutorialTextSize.X / 2 - (tutorialTextSize.X * 0.1)),
                    (int)(BackgroundManager.graphicsDevice.Viewport.TitleSafeArea.Height * 0.75f), (int)(tutorialTextSize.X + (tutorialTextSize.X * 0.2)),
                    (int)(tutorialTextSize.Y + tutorialTextSize.Y * 0.2));
                spriteBatch.Draw(Tutorial.tutorialBackground, tutorialRect, Color.Gray);
                // The text is centred in the box, which leaves a 10 percent margin on each side.
                spriteBatch.DrawString(Tutorial.tutFont, theTutorial.CurrentTutorial,
                    new Vector2(tutorialRect.Center.X - tutorialTextSize.X / 2, tutorialRect.Center.Y - tutorialTextSize.Y / 2), Color.White);
            }

            #endregion
        }

        #endregion

        public void Initialize()
        {
            
        }

        public DrawHandler Draw;
        /// <summary>
        /// Flavours must be read before the levels, because building each level reads levelFlavours
        /// by its level number. The content manager is kept for the Endless and Tutorial objects
        /// created later.
        /// </summary>
        public void LoadContent(ContentManager contentManager)
        {
            localManager = contentManager;
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(LEVEL_FLAVOUR)))
            {
                XmlSerializer flavourRetriever = new XmlSerializer(typeof(List<LightweightLevelFlavour>));
              
                levelFlavours.AddRange((List<LightweightLevelFlavour>)flavourRetriever.Deserialize(reader));
            }
            
            DeserializeLevelContents(contentManager);
        }

        /// <summary>
        /// This version of LoadContent assumes all four levels are being loaded.
        /// </summary>
        /// <param name="contentManager"></param>
        private void LoadCampaignContent(ContentManager contentManager)
        {
            // The list is cleared first, so a repeat load replaces the four levels instead of
            // adding after them.
            listOfLevels.Clear();
         

            XmlSerializer levelDeserializer = new XmlSerializer(typeof(LightweightLevel));
            for (int levelIterator = 0; levelIterator < TOTAL_LEVELS; levelIterator++)
            {
                string levelName = string.Format(@"Levels\level{0}.xml", levelIterator + 1);
                using StreamReader levelReader = new StreamReader(TitleContainer.OpenStream(levelName));

                LightweightLevel theLwLevel = (LightweightLevel)levelDeserializer.Deserialize(levelReader);
                List<Texture2D> theTextures = new List<Texture2D>();
             
                LightweightLevelFlavour flavourToUse = levelFlavours[levelIterator];
                foreach (string backgroundPath in flavourToUse.TexturePaths)
                    theTextures.Add(contentManager.Load<Texture2D>(backgroundPath));
                
                List<Encounter> theEncounters = ParseEncounters(theLwLevel.Encounters);

                Song theSong = contentManager.Load<Song>(levelFlavours[levelIterator].BackgroundMusicPath);

                BasicLevel theLevel = new BasicLevel(theEncounters, theTextures, theSong, levelIterator);

                listOfLevels.Add(theLevel);
            }
        }

        private void DeserializeLevelContents(ContentManager contentManager)
        {
            listOfLevels.Clear();

            XmlSerializer levelDeserializer = new XmlSerializer(typeof(LightweightLevel));

            for (int levelIterator = 0; levelIterator < TOTAL_LEVELS; levelIterator++)
            {
                BasicLevel theLevel = GetSpecificLevel(levelIterator, levelDeserializer, contentManager);

                listOfLevels.Add(theLevel);
            }
        }

        /// <summary>
        /// Reads levelN.xml for a zero-based index, so index 0 opens level1.xml. It loads the
        /// textures and song named by the flavour at the same index and parses the encounters into
        /// live enemies.
        /// </summary>
        private BasicLevel GetSpecificLevel(int levelIndex, XmlSerializer deserializer, ContentManager contentManager)
        {
            string levelName = string.Format(@"Levels\level{0}.xml", levelIndex + 1);
            using StreamReader levelReader = new StreamReader(TitleContainer.OpenStream(levelName));

            LightweightLevel theLwLevel = (LightweightLevel)deserializer.Deserialize(levelReader);
            List<Texture2D> theTextures = new List<Texture2D>();

            LightweightLevelFlavour flavourToUse = levelFlavours[levelIndex];
            foreach (string backgroundPath in flavourToUse.TexturePaths)
                theTextures.Add(contentManager.Load<Texture2D>(backgroundPath));

            List<Encounter> theEncounters = ParseEncounters(theLwLevel.Encounters);

            Song theSong = contentManager.Load<Song>(levelFlavours[levelIndex].BackgroundMusicPath);

            BasicLevel theLevel = new BasicLevel(theEncounters, theTextures, theSong, levelIndex);

            return theLevel;
        }

        /// <summary>
        /// Re-reads and re-parses the level file on every call, so the level gets newly constructed
        /// enemies instead of the objects released earlier.
        /// </summary>
        private List<Encounter> RetrieveEncounters(int levelIndex)
        {
            string levelName = string.Format(@"Levels\level{0}.xml", levelIndex + 1);
            using StreamReader levelReader = new StreamReader(TitleContainer.OpenStream(levelName));
            XmlSerializer levelDeserializer = new XmlSerializer(typeof(LightweightLevel));

            LightweightLevel theLwLevel = (LightweightLevel)levelDeserializer.Deserialize(levelReader);

            return ParseEncounters(theLwLevel.Encounters);
        }


        /// <summary>
        /// There is no bounds check here. Callers must confirm HasMoreLevels first, or the list
        /// index inside LoadLevelParameters throws.
        /// </summary>
        public void GoToNextLevel()
        {
            currentLevel++;
            LoadLevelParameters();
            
        }



        private void LoadLevelParameters()
        {
            currentEncounter = 0;
            delayUntilNextSet = 0;
            // The encounter list is refilled in place from the XML, so the BasicLevel keeps the
            // same list object.
            listOfLevels[currentLevel].EnemyEncounters.Clear();
            listOfLevels[currentLevel].EnemyEncounters.AddRange(RetrieveEncounters(currentLevel));
            backGroundManager.Clear();
            theState = LevelState.INTRODUCING;

            // GameType decides both delegates. An unrecognised style leaves Update and Draw
            // pointing at whatever they held before.
            switch (GameType)
            {
                case OptionSettings.GameplayStyle.CAMPAIGN:
                    Draw = DrawStandardAndEndless;
                    UpdateLevel = UpdateIntroduction;
                    backGroundManager.LoadTextures(listOfLevels[currentLevel].LevelTextures);
                    trackToSet = listOfLevels[currentLevel].BgmTrack;
                    break;
                case OptionSettings.GameplayStyle.ENDLESS:
                    Draw = DrawStandardAndEndless;
                    theEndless = new Endless(this, GameObject.TitleSafeBoundings.Width, localManager, levelFlavours);
                    UpdateLevel = UpdateStandardEndless;
                    backGroundManager.LoadTextures(theEndless.EndlessTextures);
                    trackToSet = theEndless.EndlessSong;
                    break;
                case OptionSettings.GameplayStyle.TUTORIAL:
                    Draw = DrawTutorial;
                    theTutorial = new Tutorial(localManager);
                    // Tutorial backgrounds come from a randomly chosen level. No song is set, so
                    // trackToSet keeps its previous value.
                    backGroundManager.LoadTextures(listOfLevels[theRandom.Next(listOfLevels.Count)].LevelTextures);
                    UpdateLevel = UpdateTutorial;
                    break;
                default:
                    break;
            }
            // Both shared objects are reset on every load, including a continue after defeat. That
            // is why ContinueLevelAfterDefeat reads the boss state beforehand.
            BossFactory.TheFactory.Reset();

            GameObjectManager.Revert();
                   
        }

        /// <summary>
        /// Returns false and ignores writes when no tutorial has been created, so it can be used in
        /// any game mode.
        /// </summary>
        public bool ExitFromTutorial
        {
            get
            {
                if (theTutorial == null)
                    return false;
                return theTutorial.ExitRequested;
            }
            set
            {
                if (theTutorial == null)
                    return;
                theTutorial.ExitRequested = value;
            }
        }

        private void UpdateTutorial(GameTime gameTime)
        {
            // The scroll is forced back to STOPPED on every tutorial frame.
            backGroundManager.CurrentScrollStyle = BackgroundManager.ScrollSpeed.STOPPED;
            theTutorial.Update(gameTime);

            // On exit the remaining enemies are removed and LevelStatus reports ENDING.
            // UpdateLevel stays on this method, so the state is set again each frame until a
            // reload.
            if (theTutorial.ExitRequested)
            {
                GameObjectManager.EnemyObjects.Clear();
                theState = LevelState.ENDING;
            }
        }

        public void ContinueLevelAfterDefeat()
        {
            // Captured before LoadLevelParameters resets BossFactory. A boss fight then resumes at
            // the boss intro, which waits for the enemies to clear and creates the boss again
            // without replaying the level's encounters.
            bool bossWasActive = BossFactory.TheFactory.BossIsActive != BossFactory.BossStyle.NONE;
            LoadLevelParameters();
            if (bossWasActive)
            {
                theState = LevelState.BOSS_INCOMING;
                UpdateLevel = UpdateBossIntro;
            }
        }

        #region ENCOUNTER METHODS

        private List<Encounter> ParseEncounters(List<LightweightEncounter> list)
        {
            List<Encounter> newEncounters = new List<Encounter>();
            foreach (LightweightEncounter newEnc in list)
            {
                Encounter theEncounter = new Encounter(newEnc);
                newEncounters.Add(theEncounter);
            }

            return newEncounters;
        }

        public Encounter ParseEncounter(LightweightEncounter theEncounter)
        {
            return new Encounter(theEncounter);
        }
        #endregion
       
        public bool HasMoreLevels()
        {
            // True for every index except the last: with four levels, indexes 0 to 2 return true
            // and 3 returns false.
            return currentLevel < listOfLevels.Count - 1;
        }

        public bool HasMoreEncounters()
        {
            // Becomes false once UpdateStandard has released the current level's last encounter.
            return currentEncounter < listOfLevels[currentLevel].EnemyEncounters.Count;
        }
        
        /// <summary>
        /// Goes back to the first level. LoadLevelParameters then reassigns UpdateLevel according
        /// to GameType.
        /// </summary>
        public void Reset()
        {
            currentEncounter = 0;
            currentLevel = 0;
            delayUntilNextSet = 0;
            theState = LevelState.INTRODUCING;
            UpdateLevel = UpdateIntroduction;
            LoadLevelParameters();
        }

        /// <summary>
        /// Returns one song per loaded level in level order, so index i holds level i's track.
        /// </summary>
        public List<Song> GetMusic()
        {
            List<Song> theSongs = new List<Song>();
            foreach (BasicLevel theLevel in listOfLevels)
                theSongs.Add(theLevel.BgmTrack);

            return theSongs;
        }
       
    }
}
