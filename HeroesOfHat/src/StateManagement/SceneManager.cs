/*
 * Runs the game's scene stack as a drawable component, with scenes kept in a list ordered bottom
 * to top. Update refreshes input, then walks the list from the top down, removing Dead scenes,
 * updating each remaining one and letting only the topmost active scene handle input while the
 * window is active; Draw walks it bottom up so later scenes paint over earlier ones. LoadContent
 * loads shared fonts, an atlas, the intro video, an animation controller and a texture list
 * indexed by load order, which scenes read through public fields and accessors. AddScene loads a
 * scene's content once Initialize has finished, and removal unloads it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.UI;
using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Menu;
using HeroesOfHat.Users;
using XNAnimation;
using HeroesOfHat.Users.Input;
using HeroesOfHat.Entity.Characters;


namespace HeroesOfHat.StateManagement
{
    /// <summary>
    /// SceneManager is the core of the game that performs updates and draws for every 
    /// game Scene.
    /// </summary>
    public sealed class SceneManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// It keeps track of all active screens in the game and propagates 
        /// calls to thier respective methods
        /// </summary>
        List<Scene> sceneCollection;
        /// <summary>
        /// Points to Game.Content, the game's shared content manager, so the Unload call in
        /// UnloadContent releases every asset loaded through it, not only this component's.
        /// </summary>
        ContentManager contentManager;
        /// <summary>
        /// A separate manager rooted at "Content" that loads only the intro video;
        /// contentManager.Unload does not release what it holds.
        /// </summary>
        ContentManager videoContentManager;
        SpriteBatch spriteBatch;
        SpriteFont titleFont;
        SpriteFont entryFont;
        public CommonAtlas CommonAtlas;
        /// <summary>
        /// Textures are found by position, set by the Add order in LoadContent: Book is 0, the
        /// eight HighResMenu images 1 to 8, SpaceInvader 9, theTorveTor 10, AlveNexLogo 11, the six
        /// zugg images 12 to 17 and HeroesOfHat_Cover 18.
        /// </summary>
        public List<Texture2D> textureList;
        public Video video;
        public List<HeroAnimationController> modelAnimationList;
        /// <summary>
        /// Set only at the end of Initialize; DrawableGameComponent.Initialize calls LoadContent,
        /// so it is still false while LoadContent runs, and any AddScene call made then skips the
        /// scene's LoadContent.
        /// </summary>
        bool isInitialized;
        #endregion

        #region Constructor

        public SceneManager(Game game)
            : base(game)
        {
        }

        #endregion

        #region Initialization

        public override void Initialize()
        {
            sceneCollection = new List<Scene>();
            textureList = new List<Texture2D>();
            modelAnimationList = new List<HeroAnimationController>();
            // These run before base.Initialize, which is what calls LoadContent, so player objects
            // and signed-in handlers exist before the first scene is created.
            Player.SetUpPlayerObjects();
            Player.SetEventHandlers_SignedInGamer();
            base.Initialize();

            this.isInitialized = true;
        }

        protected override void LoadContent()
        {
            //Gets reference for ContentManager
            contentManager = Game.Content;
            videoContentManager = new ContentManager(Game.Services, "Content");
            //Create new SpriteBatch
            spriteBatch = new SpriteBatch(GraphicsDevice);
            titleFont = contentManager.Load<SpriteFont>("Fonts/MenuTitle360");
            entryFont = contentManager.Load<SpriteFont>("Fonts/GameWriting360");
            CommonAtlas = new CommonAtlas(contentManager);

            // -=| Video Files |=-
            video = videoContentManager.Load<Video>("Videos/IntroMovie");
            // -=| Animations |=-
            Hero greenGoblin = new Hero(contentManager.Load<SkinnedModel>("Models/GreenGoblin"), Vector3.Zero, null, null, Color.Green, contentManager);
            HeroAnimationController greenGoblinController = new HeroAnimationController(greenGoblin,
                                                                                        contentManager.Load<SkinnedModel>("Models/GreenGoblin"),
                                                                                        contentManager);
            modelAnimationList.Add(greenGoblinController);

            // - Texture Background
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/Book"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/HighResMenu/Forest level art"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/HighResMenu/Archer level art"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/HighResMenu/Swamp level art"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/HighResMenu/Swamp2 level art"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/HighResMenu/Cave level art"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/HighResMenu/Castle level art"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/HighResMenu/Dragon level art"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/HighResMenu/Lstick"));

            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/SpaceInvader"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/theTorveTor"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/AlveNexLogo"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/Extras/zugg1"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/Extras/zugg2"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/Extras/zugg3"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/Extras/zugg4"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/Extras/zugg5"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/Extras/zugg6"));
            textureList.Add(contentManager.Load<Texture2D>("Textures/Menu/HeroesOfHat_Cover"));

            BackgroundScene backgroundScene = new BackgroundScene(this);

            // -=| Load Scenes |=-
            backgroundScene.camera.initStartScreenCurve();
            LoadingScene.Load(this, false, false, new Scene[] { new IntroMovieScene(this) });
            //Loading intro movie for every start up without asking anymore
        }
        #endregion

        protected override void UnloadContent()
        {
            // Each scene unloads its own content first, then the shared Game.Content assets are
            // released.
            foreach (Scene current in sceneCollection)
            {
                current.UnloadContent();
            }
            contentManager.Unload();
        }
        #region Update
        /// <summary>
        /// Allows each scene to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Input is refreshed before any scene updates, so every scene this frame reads the
            // same input state.
            UserInput.Update(gameTime);
            bool isGameActive = Game.IsActive;
            if (!isGameActive)
            {
                UserInput.DisableAllControllerVibration();
            }

            // Starts true when the window is inactive, so every scene is told it is covered;
            // otherwise it turns true below the first active non-confirmation scene.
            bool coveredByOtherSceneDialog = !Game.IsActive;

            // Walks from the top of the stack down to index 0, so removing scene i leaves the
            // unvisited indices below it unchanged; with three scenes, removing index 2 still
            // leaves 1 and 0 to visit.
            for (int i = sceneCollection.Count - 1; i >= 0; --i)
            {
                Scene scene = sceneCollection[i];

                // Remove dead screens from the scene
                if (scene.SceneState == (SceneState.Dead) == true)
                {
                    // removeScene unloads and drops the scene, and continue skips its update, so a
                    // dead scene gets no further calls.
                    removeScene(scene);
                    continue;
                }

                // Allow the scene to update
                scene.SceneUpdate(gameTime,
                                 isGameActive,
                                 coveredByOtherSceneDialog);

                // Because isGameActive is cleared after the first handler, every lower scene gets
                // SceneUpdate with isGameActive false; with a confirmation on top of a menu, the
                // confirmation takes input and the menu is updated with covered still false.
                if (scene.IsActive)
                {
                    // If this is a confirmation box, don't allow UI scenes behind it to have control as gameplay is not paused as it should in a single player game
                    // This was done as a rush request for submission
                    if (!(scene is ConfirmationScene))
                    {
                        coveredByOtherSceneDialog = true;
                    }
                    // If this is the first active scene we come across, then let it handle the input.
                    if (isGameActive)
                    {
                        scene.HandleInput(gameTime);
                        scene.HandleUpdate(gameTime);
                        // Once we know it handles the input, we won't ever call again.
                        isGameActive = false;
                    }
                }
            }
        }
        #endregion
        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // Draws from index 0 upward, so the bottom scene paints first and later-added scenes
            // cover it.
            for (int i = 0; i < sceneCollection.Count; ++i)
            {
                Scene scene = sceneCollection[i];

                // Don't try to draw scenes where we don't need to
                if (scene != null)
                {
                    // Dead scenes may still be in the list until the next Update removes them, so
                    // they are filtered here too.
                    bool visible = scene.SceneState != SceneState.Hidden
                        && scene.SceneState != SceneState.Dead;
                    if (visible)
                        scene.Draw(gameTime);
                }
            }
        }
        #endregion
        #region Claas Functions

        /// <summary>
        /// Add scene
        /// </summary>
        public void AddScene(Scene scene)
        {
            // If we have a graphics device, tell the scene to load.
            if (isInitialized)
            {
                // Content is loaded before the scene joins the list, so it is ready by the scene's
                // first Update or Draw.
                scene.LoadContent();
            }

            sceneCollection.Add(scene);
        }

        /// <summary>
        /// Only asks each scene to exit; the list keeps them until Update finds a scene in the Dead
        /// state and removes it.
        /// </summary>
        public void ClearScenes()
        {
            for (int i = 0; i < sceneCollection.Count; i++)
            {
                sceneCollection[i].ExitScene();
            }
        }

        /// <summary>
        /// Draws a black overlay over the whole screen; alpha scales every channel of Color.Black,
        /// so 1 gives opaque black, 0.5 half-transparent black and 0 nothing visible.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            // Saved and restored around the batch so the caller's render states survive the
            // overlay.
            BlendState temporaryBlendState = spriteBatch.GraphicsDevice.BlendState;
            DepthStencilState depthStencilState = spriteBatch.GraphicsDevice.DepthStencilState;

            spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            spriteBatch.Begin();

            CommonAtlas.GetRegion(CommonRegion.Blank).DrawOverScreen(spriteBatch, Color.Black* alpha);

            spriteBatch.End();
            spriteBatch.GraphicsDevice.DepthStencilState = depthStencilState;
            spriteBatch.GraphicsDevice.BlendState = temporaryBlendState;
        }

        private void removeScene(Scene scene)
        {
            //If we have a graphics device, tell the screen to unload content
            if (isInitialized)
            {
                // Unloading happens before removal, and only after Initialize, matching the
                // condition AddScene uses for loading.
                scene.UnloadContent();
            }

            if (sceneCollection.Contains(scene))
            {
                sceneCollection.Remove(scene);
            }
        }

        /// <summary>
        /// Exits every scene above the MainMenuScene so the main menu ends up on top.
        /// </summary>
        public void ClearToMainMenu()
        {
            // Walks from the top down and exits each scene until the first MainMenuScene, which
            // stays; with no MainMenuScene in the list every scene is told to exit, and Update
            // removes them later.
            for (int i = sceneCollection.Count - 1; i >= 0; i--)
            {
                if (sceneCollection[i] is MainMenuScene)
                    return;
                else
                    sceneCollection[i].ExitScene();
            }
        }

        #endregion

        #region Accessors

        public SpriteBatch SpriteBatch
        {
            get
            {
                return spriteBatch;
            }
        }

        public SpriteFont TitleFont
        {
            get
            {
                return titleFont;
            }
        }

        public SpriteFont EntryFont
        {
            get
            {
                return entryFont;
            }
        }


        /// <summary>
        /// Return the TitleSafeArea as a Rectangle
        /// </summary>
        public Rectangle TitleSafeArea
        {
            get
            {
                // Read from the device on every call, so it reflects the current viewport, unlike
                // values scenes cache at construction.
                return GraphicsDevice.Viewport.TitleSafeArea;
            }
        }

        public int SceneCount
        {
            get
            {
                return sceneCollection.Count;
            }
        }

        /// <summary>
        /// Returns SceneManager's static BackgroundScene
        /// </summary>
        public BackgroundScene MenuBackgroundScene
        {
            get
            {
                // Treats the bottom scene as the background: as yields null when index 0 holds
                // another type, and an empty list throws ArgumentOutOfRangeException.
                return sceneCollection[0] as BackgroundScene;
            }
        }

        public GamePlayScene GamePlayScene
        {
            get
            {
                // Reads the same bottom slot as MenuBackgroundScene, with the same null and
                // empty-list behavior.
                return sceneCollection[0] as GamePlayScene;
            }
        }

        public MainMenuScene MainMenuScene
        {
            get
            {
                // Returns the top scene only if it is a MainMenuScene, otherwise null; an empty
                // list makes the index -1 and throws.
                return sceneCollection[sceneCollection.Count - 1] as MainMenuScene;
            }
        }
        #endregion
    }
}
