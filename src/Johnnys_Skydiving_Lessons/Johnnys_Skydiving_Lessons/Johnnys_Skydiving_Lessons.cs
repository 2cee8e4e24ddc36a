/*
 * Runs a small XNA skydiving game for Xbox 360 controllers as one Game subclass driven by a state
 * value: Load, Title, Upsell and Play. Update passes input to the navigation method for the
 * current state, and Draw calls the matching draw method. Every screen change goes through FadeTo
 * and FadeScreen: the screen fades to black, the state switches, Init_Title or Init_Level resets
 * the fields, and the screen fades back in. A level is a timeline of float counters that each
 * count down one step per unpaused Update. Each phase starts only when the earlier counters reach
 * zero: plane entry, wait, jump, free fall, backpack flyby, then either parachute and landing or a
 * crash. Message boxes are queued in an error object and shown and polled by Error_Show.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Johnnys_Skydiving_Lessons
{
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Last gamepad state read; whichever navigation method runs this frame overwrites it and
        /// reads buttons from it.
        /// </summary>
        GamePadState Control;
        /// <summary>
        /// TargetState holds the destination chosen by FadeTo until the fade-out completes and
        /// FadeScreen copies it into State.
        /// </summary>
        state State = state.Load, TargetState;
        /// <summary>
        /// Pending message box request; while its Show flag is set, Update polls it and skips all
        /// navigation.
        /// </summary>
        error Error = new error();
        SpriteFont Font;
        AudioEngine MyAudioEngine;
        WaveBank MyWaveBank;
        SoundBank MySoundBank;
        Cue Music;
        Cue Title_Music;
        /// <summary>
        /// True on the "PRESS START" screen, false on the title menu once a pad has pressed Start.
        /// </summary>
        bool Press_Start = true;
        bool Music_Is_On = true;
        /// <summary>
        /// Edge latches: each is set when a press is acted on and cleared only after the button
        /// reads released, so a held button acts once; A_Pressed is shared between catching and
        /// continuing.
        /// </summary>
        bool Back_Pressed, LB_Pressed, A_Pressed, B_Pressed;
        /// <summary>
        /// Number of Update calls in Load state before the blocking content loads run.
        /// </summary>
        int Load_Wait = 3;
        /// <summary>
        /// Index 0 to 3 of the pad that pressed Start on the title; menu and gameplay input is read
        /// only from this pad.
        /// </summary>
        int Primary_Pad;
        /// <summary>
        /// Fade is the alpha of the black overlay, from 0 to 255; FadeTarget is 255 while fading
        /// out and 0 otherwise, and navigation runs only when both are 0.
        /// </summary>
        int Fade, FadeTarget;
        /// <summary>
        /// Phase for the pulsing "PRESS START" scale; Wave drives the swinging hand on the title
        /// image.
        /// </summary>
        float Pulse;
        Color Text_Color = Color.White;
        Texture2D image_title;
        Texture2D image_help;
        Texture2D image_box;
        Texture2D image_control_lb;
        Texture2D image_control_a;
        Texture2D image_control_b;
        Texture2D image_control_x;
        Texture2D image_control_y;
        Texture2D image_control_back;

        /// <summary>
        /// Level timeline counters follow: Init_Level sets each counter to its _Max, and the
        /// counters count down to 0 in Play_Nav; 0 means that phase is over and lets the next one
        /// begin.
        /// </summary>
        bool Caught = false;
        bool Prop_Up = false;
        bool Paused = false;
        bool Start_Pressed = false;
        bool Win_Sound = false;
        float Level = 0;
        float Wave = 0;
        float Plane_Enter_Counter;
        float Plane_Enter_Counter_Max = 240;
        float Plane_Wait_Counter;
        float Plane_Wait_Counter_Max = 480;
        float Plane_Exit_Counter;
        float Plane_Exit_Counter_Max = 240;
        float Backpack_Rotation;
        float Jump_Counter;
        float Jump_Counter_Max = 30;
        float Johnny_Fall_Y;
        float Catch_Counter;
        float Catch_Counter_Max = 1200;
        float Flyby_Counter;
        /// <summary>
        /// Not a constant: Init_Title and Init_Level set it, and Update and Play_Nav compare
        /// Flyby_Counter with it to tell when a flyby is under way.
        /// </summary>
        float Flyby_Counter_Max;
        float Caught_Counter;
        float Caught_Counter_Max = 60;
        float Parachute_Open;
        float Parachute_Open_Max = 15;
        float Drift_Counter;
        float Drift_Counter_Max = 120;
        float Safe_Counter;
        float Safe_Counter_Max = 60;
        float Fall_Counter;
        float Fall_Counter_Max = 20;
        float Death_Counter;
        float Death_Counter_Max = 10;
        float Shit_Counter;
        float Shit_Counter_Max = 60;
        float Lesson3_Counter;
        float Lesson3_Counter_Max = 480;
        float Backpack_Speed_X;
        /// <summary>
        /// Sprite centres, because the sprites are drawn with an origin of half their size; the
        /// hand targets are where each hand is eased toward.
        /// </summary>
        Vector2 Plane_Position, Johnny_Position, Backpack_Position;
        Vector2 Hand_Left_Position, Hand_Right_Position;
        Vector2 Hand_Left_Target_Position, Hand_Right_Target_Position;
        /// <summary>
        /// Top-left corner of the sky image, scrolled a little each frame.
        /// </summary>
        Vector2 Sky_Position;
        Texture2D image_backpack;
        Texture2D image_blade;
        Texture2D image_ground;
        Texture2D[] image_dirt = new Texture2D[3];
        Texture2D image_hair;
        Texture2D image_hand;
        Texture2D image_johnny;
        Texture2D image_Oooh;
        Texture2D image_parachute;
        Texture2D image_plane;
        Texture2D image_prop;
        Texture2D[] image_grass = new Texture2D[5];
        Texture2D image_arrow;
        Texture2D image_johnny_safe;
        Texture2D image_line;
        Texture2D image_sky;
        Texture2D image_lesson1;
        Texture2D image_lesson2;
        Texture2D image_lesson3;
        /// <summary>
        /// Debris spawned on a crash; Init_Level replaces it with an empty list.
        /// </summary>
        List<shrapnel> Shrapnel;
        /// <summary>
        /// Twenty speed lines that scroll upward during free fall; Init_Game creates them once and
        /// Line_Create scatters them each level.
        /// </summary>
        line[] Line = new line[20];
        Cue Plane;
        Cue Wind;
        /// <summary>
        /// XACT categories whose volumes are crossfaded during the jump and while the parachute
        /// opens.
        /// </summary>
        AudioCategory Volume_Plane;
        AudioCategory Volume_Wind;

        /// <summary>
        /// The back buffer is 1280x720, and the layout numbers in every draw method (640, 720, the
        /// 64 and 1216 margins) assume that size.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            // Guide and Gamer.SignedInGamers, used for the marketplace, message boxes and the
            // pause check, depend on this component being added.
            Components.Add(new GamerServicesComponent(this));
        }

        protected override void Initialize()
        {
            // Loads the XACT project, wave bank and sound bank from the content folder, then
            // fetches the first cues and the two volume categories used later.
            MyAudioEngine = new AudioEngine("Content\\audio.xgs");
            MyWaveBank = new WaveBank(MyAudioEngine, "Content\\Wave Bank.xwb");
            MySoundBank = new SoundBank(MyAudioEngine, "Content\\Sound Bank.xsb");
            Volume_Plane = MyAudioEngine.GetCategory("Plane");
            Volume_Wind = MyAudioEngine.GetCategory("Wind");
            Music = MySoundBank.GetCue("track0");
            Plane = MySoundBank.GetCue("fx_plane");
            Wind = MySoundBank.GetCue("fx_wind");
            Title_Music = MySoundBank.GetCue("titlemusic");
            base.Initialize();
        }

        /// <summary>
        /// Only the font is loaded here so that Draw can show LOADING; all textures load later in
        /// Load.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Font = Content.Load<SpriteFont>("Font");
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Error_Show runs before the state check below, so a message box that is dismissed
            // this frame lets navigation run in the same Update.
            if (Error.Show)
                Error_Show();
            // Navigation runs only while no message box is pending and the Guide is closed, except
            // during a backpack flyby (Flyby_Counter strictly between 0 and its max), which keeps
            // running while the Guide is open.
            if (!Error.Show && (!Guide.IsVisible || Guide.IsVisible && Flyby_Counter > 0 && Flyby_Counter < Flyby_Counter_Max))
            {
                // While a fade is under way both values are non-zero, so input is ignored until
                // the fade-in ends.
                if (Fade == 0 && FadeTarget == 0)
                {
                    if (State == state.Load)
                        Load();
                    else if (State == state.Title)
                        Title_Nav();
                    else if (State == state.Upsell)
                        Upsell_Nav();
                    else
                        Play_Nav();
                }
            }
            // Opening the Guide during play, outside a flyby, pauses the game and the plane and
            // wind cues; Play_Nav's Start toggle resumes it.
            if (Guide.IsVisible && State == state.Play && !Paused && (Flyby_Counter == 0 || Flyby_Counter == Flyby_Counter_Max))
            {
                Paused = true;
                if (Plane.IsPlaying) Plane.Pause();
                if (Wind.IsPlaying) Wind.Pause();
            }
            // The XACT engine must be updated every frame for cues and category volumes to take
            // effect.
            MyAudioEngine.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(new Color(47, 85, 152));
            spriteBatch.Begin();
            // Centred on the screen: the origin is half the text width and half the height of one
            // digit.
            if (State == state.Load)
                spriteBatch.DrawString(Font, "LOADING", new Vector2(640, 360), Text_Color, 0.0f, new Vector2(Font.MeasureString("LOADING").X / 2, Font.MeasureString("0").Y / 2), 1.0f, SpriteEffects.None, 0.0f);
            else if (State == state.Title)
                Title_Draw();
            else if (State == state.Upsell)
                Upsell_Draw();
            else
                Play_Draw();
            // FadeScreen advances the fade inside Draw, so a state switch and its Init_ call
            // happen here, before this frame's overlay is drawn.
            FadeScreen();
            if (Fade > 0)
                spriteBatch.Draw(image_box, new Rectangle(0, 0, 1280, 720), new Color(0, 0, 0, Fade));
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Counts Load_Wait down from 3, so the loads run on the third Update, after frames that
        /// could draw LOADING; it then builds the speed lines and fades to the title.
        /// </summary>
        private void Load()
        {
            if (Load_Wait > 0)
                Load_Wait--;
            if (Load_Wait == 0)
            {
                image_title = Content.Load<Texture2D>("title");
                image_help = Content.Load<Texture2D>("help");
                image_box = Content.Load<Texture2D>("box");
                image_control_a = Content.Load<Texture2D>("control_a");
                image_control_b = Content.Load<Texture2D>("control_b");
                image_control_x = Content.Load<Texture2D>("control_x");
                image_control_y = Content.Load<Texture2D>("control_y");
                image_control_lb = Content.Load<Texture2D>("control_lb");
                image_control_back = Content.Load<Texture2D>("back");
                image_backpack = Content.Load<Texture2D>("backpack");
                image_blade = Content.Load<Texture2D>("blade");
                image_ground = Content.Load<Texture2D>("ground");
                image_hair = Content.Load<Texture2D>("hair");
                image_hand = Content.Load<Texture2D>("hand");
                image_johnny = Content.Load<Texture2D>("johnny");
                image_Oooh = Content.Load<Texture2D>("Oooh");
                image_parachute = Content.Load<Texture2D>("parachute");
                image_plane = Content.Load<Texture2D>("plane");
                image_prop = Content.Load<Texture2D>("prop");
                image_arrow = Content.Load<Texture2D>("arrow");
                image_johnny_safe = Content.Load<Texture2D>("johnny_safe");
                image_line = Content.Load<Texture2D>("line");
                image_sky = Content.Load<Texture2D>("sky");
                image_lesson1 = Content.Load<Texture2D>("lesson1");
                image_lesson2 = Content.Load<Texture2D>("lesson2");
                image_lesson3 = Content.Load<Texture2D>("lesson3");
                // The texture names are numbered from 1, so dirt1 to dirt3 and grass1 to grass5
                // fill the two arrays.
                for (int i = 0; i < image_dirt.Length; i++)
                    image_dirt[i] = Content.Load<Texture2D>("dirt" + (i + 1).ToString());
                for (int i = 0; i < image_grass.Length; i++)
                    image_grass[i] = Content.Load<Texture2D>("grass" + (i + 1).ToString());
                Init_Game();
                FadeTo(state.Title);
            }
        }

        /// <summary>
        /// Allocates the speed line objects once; Line_Create later only changes their fields.
        /// </summary>
        private void Init_Game()
        {
            for (int i = 0; i < Line.Length; i++)
                Line[i] = new line();
        }

        /// <summary>
        /// Reached from FadeScreen when a fade ends on the title; it resets Level to 0 so the next
        /// Init_Level starts at level 1, and starts the title music only if music is enabled.
        /// </summary>
        private void Init_Title()
        {
            if (Music_Is_On)
                Title_Music.Play();
            Level = 0;
            Johnny_Fall_Y = 300;
            Backpack_Speed_X = 0;
            // Gives the flyby checks in Update and Play_Nav a defined max before any level has set
            // one.
            Flyby_Counter_Max = 130;
            State = state.Title;
        }

        /// <summary>
        /// Reached from FadeScreen each time a fade ends in Play, both from the title and from
        /// "PRESS [A] TO CONTINUE" after a success, so each call advances Level by one and restarts
        /// every counter.
        /// </summary>
        private void Init_Level()
        {
            Level++;
            // Difficulty grows with the level and stops rising at level 20: level 1 gives t =
            // 0.05, so speed = 0.5 + 19.5 × 0.05 = 1.475 px per frame; level 20 gives 20.
            Backpack_Speed_X = MathHelper.Lerp(0.5f, 20, MathHelper.Clamp(Level, 1, 20) / 20);
            // Shorter flyby on later levels: level 1 gives 75 − 45 × 0.05 = 72.75 frames, and
            // level 20 gives 30; the fractional value is why the countdown later clamps at 0.
            Flyby_Counter_Max = MathHelper.Lerp(75, 30, MathHelper.Clamp(Level, 1, 20) / 20);
            Plane_Enter_Counter = Plane_Enter_Counter_Max;
            Plane_Wait_Counter = Plane_Wait_Counter_Max;
            Plane_Exit_Counter = Plane_Exit_Counter_Max;
            Jump_Counter = Jump_Counter_Max;
            Catch_Counter = Catch_Counter_Max;
            Flyby_Counter = Flyby_Counter_Max;
            Caught_Counter = Caught_Counter_Max;
            Parachute_Open = Parachute_Open_Max;
            Drift_Counter = Drift_Counter_Max;
            Safe_Counter = Safe_Counter_Max;
            Fall_Counter = Fall_Counter_Max;
            Death_Counter = Death_Counter_Max;
            Shit_Counter = Shit_Counter_Max;
            Lesson3_Counter = Lesson3_Counter_Max;
            Win_Sound = false;
            Paused = false;
            // Places the sky so its right edge meets the right edge of the screen; it then drifts
            // right and up during play.
            Sky_Position = new Vector2(-(image_sky.Width - 1280), 0);
            // Starts the plane just off the right edge, with its top at y = 36.
            Plane_Position = new Vector2(1280 + image_plane.Width / 2, 36 + image_plane.Height / 2);
            // Johnny and the backpack sit at fixed offsets from the plane's top-left corner, which
            // is the centre minus half the plane's size.
            Johnny_Position = Plane_Position + new Vector2(278, 129) - new Vector2(image_plane.Width / 2, image_plane.Height / 2);
            Backpack_Position = Plane_Position + new Vector2(350, 152) - new Vector2(image_plane.Width / 2, image_plane.Height / 2);
            Caught = false;
            Backpack_Rotation = 45;
            Shrapnel = new List<shrapnel>();
            Line_Create();
            // A stopped XACT cue cannot be played again, so each looping cue is stopped and
            // replaced with a fresh one from the sound bank before the level starts.
            if (Plane.IsPlaying) Plane.Stop(AudioStopOptions.Immediate);
            Plane = MySoundBank.GetCue("fx_plane");
            if (Wind.IsPlaying) Wind.Stop(AudioStopOptions.Immediate);
            Wind = MySoundBank.GetCue("fx_wind");
            if (Music.IsPlaying) Music.Stop(AudioStopOptions.Immediate);
            Music = MySoundBank.GetCue("track0");
            // The level opens with full plane sound and silent wind; the two are crossfaded during
            // the jump.
            Volume_Plane.SetVolume(1);
            Volume_Wind.SetVolume(0);
            Plane.Play();
            State = state.Play;
        }

        /// <summary>
        /// On the press-start screen, any of the four pads can claim control with Start or open the
        /// upsell screen with Back; on the menu, the primary pad toggles music with LB, starts play
        /// with A, opens the marketplace with B in trial mode, and returns to the press-start
        /// screen with Back.
        /// </summary>
        private void Title_Nav()
        {
            if (Press_Start)
            {
                // Back_Pressed is cleared only once Back is released on all four pads, so the Back
                // press that left the menu is not read again here as a request for the upsell
                // screen.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Released && GamePad.GetState(PlayerIndex.Two).Buttons.Back == ButtonState.Released && GamePad.GetState(PlayerIndex.Three).Buttons.Back == ButtonState.Released && GamePad.GetState(PlayerIndex.Four).Buttons.Back == ButtonState.Released)
                    Back_Pressed = false;
                if (!Back_Pressed)
                {
                    // Pads are checked in index order, and the first one found pressing Start
                    // becomes Primary_Pad; Back on a pad checked before it starts the fade to the
                    // upsell screen.
                    for (int i = 0; i < 4; i++)
                    {
                        Control = GamePad.GetState((PlayerIndex)i);
                        if (Control.Buttons.Start == ButtonState.Pressed)
                        {
                            Press_Start = false;
                            Primary_Pad = i;
                            MySoundBank.PlayCue("click");
                            break;
                        }
                        else
                        {
                            if (Control.Buttons.Back == ButtonState.Pressed)
                                FadeTo(state.Upsell);
                        }
                    }
                }
                // The text scale uses Math.Sin(Pulse), so it swings between 0.70 and 0.80.
                Pulse += 0.1f;
                if (Pulse >= 360)
                    Pulse -= 360;
            }
            else
            {
                // From here on, only the pad that pressed Start is read.
                Control = GamePad.GetState((PlayerIndex)Primary_Pad);
                if (Control.Buttons.LeftShoulder == ButtonState.Released)
                    LB_Pressed = false;
                if (Control.Buttons.LeftShoulder == ButtonState.Pressed && !LB_Pressed)
                {
                    // Turning music off stops both tracks and replaces the title cue, because a
                    // stopped cue cannot be played again; turning it back on plays that fresh cue.
                    if (Music_Is_On)
                    {
                        Music_Is_On = false;
                        if (Music.IsPlaying)
                            Music.Stop(AudioStopOptions.Immediate);
                        if (Title_Music.IsPlaying)
                        {
                            Title_Music.Stop(AudioStopOptions.Immediate);
                            Title_Music = MySoundBank.GetCue("titlemusic");
                        }
                    }
                    else
                    {
                        Title_Music.Play();
                        Music_Is_On = true;
                    }
                    MySoundBank.PlayCue("click");
                    LB_Pressed = true;
                }
                if (Control.Buttons.A == ButtonState.Released)
                    A_Pressed = false;
                // Starting play also stops the title music and replaces its cue, so that
                // Init_Title can play it again on the next return to the title.
                if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                {
                    if (Title_Music.IsPlaying)
                    {
                        Title_Music.Stop(AudioStopOptions.Immediate);
                        Title_Music = MySoundBank.GetCue("titlemusic");
                    }
                    MySoundBank.PlayCue("click");
                    FadeTo(state.Play);
                    A_Pressed = true;
                }
                if (Control.Buttons.B == ButtonState.Released)
                    B_Pressed = false;
                if (Control.Buttons.B == ButtonState.Pressed && !B_Pressed)
                {
                    // The marketplace is offered only in trial mode with the Guide closed, and
                    // only to a gamer on the primary pad who is signed in to LIVE and allowed to
                    // buy content; otherwise a message box explains why.
                    if (Control.Buttons.B == ButtonState.Pressed && !Guide.IsVisible && Guide.IsTrialMode)
                    {
                        if (Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] != null && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsSignedInToLive && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Privileges.AllowPurchaseContent)
                        {
                            MySoundBank.PlayCue("click");
                            Guide.ShowMarketplace((PlayerIndex)Primary_Pad);
                        }
                        else
                        {
                            Error_Call((PlayerIndex)Primary_Pad, "MESSAGE FOR PLAYER " + (Primary_Pad + 1).ToString(), "A signed in gamer profile is required to unlock the full game.  A LIVE profile is also required.  There are no profiles currently signed in, or the profile is not signed in to LIVE.", new List<string>() { "Ok" }, MessageBoxIcon.Alert);
                        }
                    }
                    // The latch is set even when trial mode or the Guide blocks the action, so
                    // holding B does nothing until it is released.
                    B_Pressed = true;
                }
                // Back_Pressed is set so the same held Back is not read on the press-start screen
                // as a request for the upsell screen.
                if (Control.Buttons.Back == ButtonState.Pressed)
                {
                    Press_Start = true;
                    MySoundBank.PlayCue("click");
                    Back_Pressed = true;
                }
            }
            // Wave advances on both title screens and is passed through MyMath.WrapAngle360 before
            // Title_Draw uses it.
            Wave += 0.125f;
            Wave = MyMath.WrapAngle360(Wave);
        }

        private void Title_Draw()
        {
            spriteBatch.Draw(image_title, Vector2.Zero, Color.White);
            // The hand is rotated by Math.Sin(Wave) × 25 degrees, so it swings back and forth
            // between −25 and +25 degrees.
            spriteBatch.Draw(image_hand, new Vector2(654, 516), null, Color.White, MathHelper.ToRadians((float)(Math.Sin(Wave)) * 25), new Vector2(image_hand.Width / 2, image_control_back.Height + 10), 1.0f, SpriteEffects.None, 0.0f);
            if (Press_Start)
                spriteBatch.DrawString(Font, "PRESS START", new Vector2(640, 250), Color.Black, 0.0f, new Vector2(Font.MeasureString("PRESS START").X / 2, Font.MeasureString("0").Y / 2), 0.75f + (float)(Math.Sin(Pulse)) / 20, SpriteEffects.None, 0.0f);
            else
                Draw_Main_Menu();
            spriteBatch.Draw(image_control_back, new Vector2(64, 684 - (image_control_back.Height / 2)), null, Color.White, 0, new Vector2(0, image_control_back.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            if (Press_Start)
                spriteBatch.DrawString(Font, "Exit", new Vector2(64 + image_control_back.Width, 684 - (image_control_back.Height / 2)), Text_Color, 0.0f, new Vector2(0, Font.MeasureString("0").Y / 2), 1.0f, SpriteEffects.None, 0.0f);
            else
                spriteBatch.DrawString(Font, "Back", new Vector2(64 + image_control_back.Width, 684 - (image_control_back.Height / 2)), Text_Color, 0.0f, new Vector2(0, Font.MeasureString("0").Y / 2), 1.0f, SpriteEffects.None, 0.0f);
            // The unlock prompt appears only on the menu and only in trial mode, matching where
            // Title_Nav accepts B.
            if (!Press_Start && Guide.IsTrialMode)
            {
                spriteBatch.Draw(image_control_b, new Vector2(1216 - image_control_b.Width, 684 - (image_control_b.Height / 2)), null, Color.White, 0, new Vector2(0, image_control_b.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(Font, "Unlock Full Game", new Vector2(1216 - image_control_b.Width - Font.MeasureString("Unlock Full Game").X, 684 - (image_control_b.Height / 2)), Text_Color, 0.0f, new Vector2(0, Font.MeasureString("0").Y / 2), 1.0f, SpriteEffects.None, 0.0f);
            }
        }

        /// <summary>
        /// Reads only the primary pad. It toggles pause, moves every timeline counter and position
        /// for one frame, resolves the catch and the landing or crash, and handles continue and
        /// quit; a disconnected pad raises a message box instead.
        /// </summary>
        private void Play_Nav()
        {
            Control = GamePad.GetState((PlayerIndex)Primary_Pad);
            if (Control.IsConnected)
            {
                if (Control.Buttons.Start == ButtonState.Released)
                    Start_Pressed = false;
                // Pausing is refused while the backpack is mid-flyby (Flyby_Counter neither 0 nor
                // its max), so the catch window cannot be stopped.
                if (Control.Buttons.Start == ButtonState.Pressed && !Start_Pressed && (Flyby_Counter == 0 || Flyby_Counter == Flyby_Counter_Max))
                {
                    if (!Paused)
                    {
                        Paused = true;
                        if (Plane.IsPlaying) Plane.Pause();
                        if (Wind.IsPlaying) Wind.Pause();
                        if (Music.IsPlaying) Music.Pause();
                    }
                    else
                    {
                        Paused = false;
                        if (Plane.IsPaused) Plane.Resume();
                        if (Wind.IsPaused) Wind.Resume();
                        if (Music.IsPaused) Music.Resume();
                    }
                    MySoundBank.PlayCue("click");
                    Start_Pressed = true;
                }
                if (!Paused)
                {
                    // The round is over when Johnny has hit the ground without the backpack
                    // (Death_Counter 0) or landed with it (Safe_Counter 0); A then leads to the
                    // next level on success, or back to the title on a crash.
                    if (!Caught && Death_Counter == 0 || Caught && Safe_Counter == 0)
                    {
                        // Win_Sound makes the win cue play only once per level, because this block
                        // runs every frame until A is pressed.
                        if (Win_Sound == false && Safe_Counter == 0)
                        {
                            MySoundBank.PlayCue("win");
                            Win_Sound = true;
                        }
                        if (Control.Buttons.A == ButtonState.Released)
                            A_Pressed = false;
                        if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                        {
                            if (Safe_Counter == 0)
                                FadeTo(state.Play);
                            else
                                FadeTo(state.Title);
                            MySoundBank.PlayCue("click");
                            A_Pressed = true;
                        }
                    }
                    // Entry phase: as the counter goes from 240 to 0 the plane centre slides from
                    // just off the right edge to x = 640; at 120 it is halfway.
                    if (Plane_Enter_Counter > 0)
                    {
                        Plane_Enter_Counter--;
                        Plane_Position.X = MathHelper.Lerp(640, 1280 + image_plane.Width / 2, Plane_Enter_Counter / Plane_Enter_Counter_Max);
                    }
                    if (Plane_Enter_Counter == 0 && Plane_Wait_Counter > 0)
                    {
                        Plane_Wait_Counter--;
                    }
                    if (Plane_Enter_Counter == 0 && Plane_Wait_Counter == 0 && Plane_Exit_Counter > 0)
                    {
                        // Jump_Counter still equals its max only on the first exit frame, so the
                        // wind cue starts once.
                        if (Jump_Counter == Jump_Counter_Max)
                            Wind.Play();
                        // Crossfade over the 30 jump frames: at Jump_Counter 15 both categories
                        // sit at 0.5.
                        Volume_Plane.SetVolume(MathHelper.Lerp(0, 1, Jump_Counter / Jump_Counter_Max));
                        Volume_Wind.SetVolume(MathHelper.Lerp(1, 0, Jump_Counter / Jump_Counter_Max));
                        Plane_Exit_Counter--;
                        if (Jump_Counter > 0)
                            Jump_Counter--;
                        // The jump ends the exit phase after 30 frames instead of 240 by forcing
                        // Plane_Exit_Counter to 0; this starts the post-jump block below in the
                        // same Update and puts the hands beside Johnny.
                        if (Jump_Counter == 0)
                        {
                            Plane_Exit_Counter = 0;
                            Hand_Left_Position = Johnny_Position + new Vector2(-50, 0);
                            Hand_Right_Position = Johnny_Position + new Vector2(50, 0);
                            Hand_Left_Target_Position = Hand_Left_Position;
                            Hand_Right_Target_Position = Hand_Right_Position;
                            // Parks the backpack just below the bottom edge; its X keeps bouncing
                            // there, and the arrow at the bottom of the screen shows it until the
                            // flyby.
                            Backpack_Position = new Vector2(Backpack_Position.X, 720 + image_backpack.Width / 2);
                        }
                        // On the last jump frame both counters are 0, so the plane ends at (−w/2,
                        // −h/2), completely off the top-left of the screen.
                        Plane_Position.X = MathHelper.Lerp(-(image_plane.Width / 2), 640, Plane_Exit_Counter / Plane_Exit_Counter_Max);
                        Plane_Position.Y = MathHelper.Lerp(-(image_plane.Height / 2), 36 + image_plane.Height / 2, Jump_Counter / Jump_Counter_Max);
                    }
                    // The level music starts 55 frames into the 480-frame wait (480 − 425), on the
                    // same frame the backpack starts to fall out of the plane.
                    if (Plane_Wait_Counter == 425 && Music_Is_On)
                        Music.Play();
                    if (Plane_Wait_Counter > 0)
                        Johnny_Position = Plane_Position + new Vector2(278, 129) - new Vector2(image_plane.Width / 2, image_plane.Height / 2);
                    else
                    {
                        // During the jump Johnny's X stays at the seat position over x = 640,
                        // where the plane stopped, while his Y moves from the plane's height
                        // toward Johnny_Fall_Y.
                        if (Jump_Counter > 0)
                            Johnny_Position = new Vector2(640, MathHelper.Lerp(Johnny_Fall_Y, 36 + image_plane.Height / 2, Jump_Counter / Jump_Counter_Max)) + new Vector2(278, 129) - new Vector2(image_plane.Width / 2, image_plane.Height / 2);
                    }
                    if (Plane_Wait_Counter > 425)
                        Backpack_Position = Plane_Position + new Vector2(350, 152) - new Vector2(image_plane.Width / 2, image_plane.Height / 2);
                    else
                    {
                        // Before the jump ends, the backpack drops 15 px and turns 10 degrees per
                        // frame.
                        if (Jump_Counter > 0)
                        {
                            Backpack_Position.Y += 15;
                            Backpack_Rotation += 10;
                            Backpack_Rotation = MyMath.WrapAngle360(Backpack_Rotation);
                        }
                        else
                        {
                            // After the jump, an uncaught backpack moves sideways at
                            // Backpack_Speed_X and reverses when it passes either margin; a fast
                            // speed can take it a little past a margin before it turns.
                            if (!Caught && Caught_Counter > 0)
                            {
                                Backpack_Rotation += 10;
                                Backpack_Rotation = MyMath.WrapAngle360(Backpack_Rotation);
                                Backpack_Position.X += Backpack_Speed_X;
                                if (Backpack_Position.X > 1216 - image_backpack.Width / 2 || Backpack_Position.X < 64 + image_backpack.Width / 2)
                                    Backpack_Speed_X *= -1;
                            }
                        }
                    }
                    // Times the third lesson image or the "GO!" text, which fade out over the last
                    // 60 of its 480 frames.
                    if (Jump_Counter == 0 && Lesson3_Counter > 0)
                        Lesson3_Counter--;
                    if (Plane_Exit_Counter == 0)
                    {
                        // 1200 frames of free fall pass before the flyby starts.
                        if (Catch_Counter > 0)
                            Catch_Counter--;
                        if (Catch_Counter == 0)
                        {
                            if (Flyby_Counter > 0)
                                Flyby_Counter = MathHelper.Max(Flyby_Counter - 1, 0);
                            // The flyby carries the backpack upward across the screen: at
                            // Flyby_Counter = max it is just below the bottom edge, and at 0 it is
                            // just above the top.
                            if (!Caught)
                                Backpack_Position.Y = MathHelper.Lerp(-(image_backpack.Width / 2), 720 + image_backpack.Width / 2, Flyby_Counter / Flyby_Counter_Max);
                            // The catch range is half Johnny's width plus half the backpack's
                            // width between centres; a fresh A press inside it catches the
                            // backpack.
                            if (Vector2.Distance(Backpack_Position, Johnny_Position) < image_johnny.Width / 2 + image_backpack.Width / 2)
                            {
                                if (Control.Buttons.A == ButtonState.Released)
                                    A_Pressed = false;
                                if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                                {
                                    Caught = true;
                                    A_Pressed = true;
                                }
                            }
                            if (Caught && Caught_Counter > 0)
                            {
                                Caught_Counter--;
                                // The catch cue plays on the first frame of the 60-frame catch
                                // countdown, when the counter has just dropped to 59.
                                if (Caught_Counter == Caught_Counter_Max - 1)
                                    MySoundBank.PlayCue("catch");
                            }
                        }
                        if (Caught)
                        {
                            if (Catch_Counter > 0)
                                Backpack_Position.X += Control.ThumbSticks.Left.X * 10;
                            // Once the catch animation ends, the parachute opens over 15 frames
                            // while the wind volume falls toward 0, and the parachute cue plays on
                            // the first of these frames; drift (120 frames) and landing (60
                            // frames) then follow in turn.
                            if (Caught_Counter == 0 && Parachute_Open > 0)
                            {
                                Volume_Wind.SetVolume(MathHelper.Lerp(0, 1, Parachute_Open / Parachute_Open_Max));
                                Parachute_Open--;
                                if (Parachute_Open == Parachute_Open_Max - 1)
                                    MySoundBank.PlayCue("parachute");
                            }
                            if (Parachute_Open == 0 && Drift_Counter > 0)
                                Drift_Counter--;
                            if (Drift_Counter == 0 && Safe_Counter > 0)
                                Safe_Counter--;
                            // The hands reach up to hold the parachute, and drop to the sides once
                            // Safe_Counter reaches 0; the later assignment wins on that frame.
                            if (Caught_Counter == 0)
                            {
                                Hand_Left_Target_Position = Johnny_Position + new Vector2(-30, -50);
                                Hand_Right_Target_Position = Johnny_Position + new Vector2(30, -50);
                            }
                            if (Safe_Counter == 0)
                            {
                                Hand_Left_Target_Position = Johnny_Position + new Vector2(-50, 25);
                                Hand_Right_Target_Position = Johnny_Position + new Vector2(50, 25);
                            }
                        }
                        else
                        {
                            // The crash sequence starts only after a missed backpack has passed
                            // above the top edge (Y < 0): 60 frames, then a 20-frame fall, then a
                            // 10-frame impact.
                            if (Backpack_Position.Y < 0 && Shit_Counter > 0)
                                Shit_Counter--;
                            if (Shit_Counter == 0 && Fall_Counter > 0)
                                Fall_Counter--;
                            if (Fall_Counter == 0 && Death_Counter > 0)
                            {
                                Death_Counter--;
                                // On impact, 15 grass, 15 dirt and 50 blade pieces (80 in all) are
                                // spawned at Johnny's feet, and the wind is cut before the thud
                                // plays.
                                if (Death_Counter == 0)
                                {
                                    for (int i = 0; i < 15; i++)
                                        Shrapnel_Create(image_grass[MyMath.GetRandomInteger(0, image_grass.Length - 1)]);
                                    for (int i = 0; i < 15; i++)
                                        Shrapnel_Create(image_dirt[MyMath.GetRandomInteger(0, image_dirt.Length - 1)]);
                                    for (int i = 0; i < 50; i++)
                                        Shrapnel_Create(image_blade);
                                    Wind.Stop(AudioStopOptions.Immediate);
                                    MySoundBank.PlayCue("thud");
                                }
                                Hand_Left_Target_Position = Johnny_Position + new Vector2(-50, 0);
                                Hand_Right_Target_Position = Johnny_Position + new Vector2(50, 0);
                            }
                        }
                        // The stick moves Johnny 10 px per frame at full tilt, but only while the
                        // round is still on and only if the new centre stays inside the 64 to 1216
                        // play area; the hand targets, and a caught backpack, move by the same
                        // amount.
                        if (Johnny_Position.X + Control.ThumbSticks.Left.X * 10 > 64 + image_johnny.Width / 2 && Johnny_Position.X + Control.ThumbSticks.Left.X * 10 < 1216 - image_johnny.Width / 2 && (!Caught && Death_Counter > 0 || Caught && Safe_Counter > 0))
                        {
                            Johnny_Position.X += Control.ThumbSticks.Left.X * 10;
                            if (Caught)
                                Backpack_Position.X += Control.ThumbSticks.Left.X * 10;
                            Hand_Left_Target_Position.X += Control.ThumbSticks.Left.X * 10;
                            Hand_Right_Target_Position.X += Control.ThumbSticks.Left.X * 10;
                        }
                        // Each hand closes half the remaining gap per frame: a 40 px gap becomes
                        // 20, then 10, then 5.
                        Hand_Left_Position += (Hand_Left_Target_Position - Hand_Left_Position) / 2;
                        Hand_Right_Position += (Hand_Right_Target_Position - Hand_Right_Position) / 2;
                        // Landing: over the 60 Safe frames Johnny's Y goes from Johnny_Fall_Y down
                        // to 10 px above the ground's top edge. Crash: over the 10 Death frames it
                        // ends 50 px below that edge.
                        if (Drift_Counter == 0)
                            Johnny_Position.Y = MathHelper.Lerp(720 - image_ground.Height - 10, Johnny_Fall_Y, Safe_Counter / Safe_Counter_Max);
                        if (Fall_Counter == 0)
                            Johnny_Position.Y = MathHelper.Lerp(720 - image_ground.Height + 50, Johnny_Fall_Y, Death_Counter / Death_Counter_Max);
                    }
                    Shrapnel_Move();
                    // Speed lines and sky drift stop once the parachute is fully open or Johnny
                    // has crashed; after a landing the sky keeps rising more slowly.
                    if (Parachute_Open != 0 && Death_Counter != 0)
                    {
                        Line_Move();
                        if (Jump_Counter == 0)
                            Sky_Position.Y -= 0.25f;
                        else
                        {
                            if (Plane_Enter_Counter > 0)
                                Sky_Position.X += 0.125f;
                            else
                                Sky_Position.X += 0.25f;
                        }
                    }
                    if (Parachute_Open == 0)
                        Sky_Position.Y -= 0.125f;
                }
                // Back quits to the title at any point, paused or not, and stops paused cues as
                // well as playing ones.
                if (Control.Buttons.Back == ButtonState.Released)
                    Back_Pressed = false;
                if (Control.Buttons.Back == ButtonState.Pressed && !Back_Pressed)
                {
                    if (Plane.IsPlaying || Plane.IsPaused)
                        Plane.Stop(AudioStopOptions.Immediate);
                    if (Wind.IsPlaying || Wind.IsPaused)
                        Wind.Stop(AudioStopOptions.Immediate);
                    if (Music.IsPlaying || Music.IsPaused)
                        Music.Stop(AudioStopOptions.Immediate);
                    FadeTo(state.Title);
                    MySoundBank.PlayCue("click");
                    Back_Pressed = true;
                }
            }
            else 
            {
                // Error.Show stays set until the box is dismissed, and Update skips navigation
                // while it is set, so one disconnect queues one message box.
                Error_Call((PlayerIndex)Primary_Pad, "CONTROLLER " + (Primary_Pad + 1).ToString() + " DISCONNECTED", "Your Xbox 360 Controller has become disconnected!", new List<string>() { "Ok" }, MessageBoxIcon.Alert);
            }
        }

        /// <summary>
        /// Draws the sky, then either the plane phase or the free-fall scene, then debris, the
        /// lesson prompts or text for this level, the level label, the pause and end-of-round text,
        /// and the quit hint.
        /// </summary>
        private void Play_Draw()
        {
            spriteBatch.Draw(image_sky, Sky_Position, Color.White);
            if (Plane_Enter_Counter > 0 || Plane_Wait_Counter > 0 || Plane_Exit_Counter > 0)
            {
                // The propeller frame changes on each unpaused Draw call, switching between a
                // flipped and an unflipped image with different origins.
                if (!Paused)
                {
                    if (Prop_Up)
                        Prop_Up = false;
                    else
                        Prop_Up = true;
                }
                spriteBatch.Draw(image_plane, Plane_Position, null, Color.White, 0, new Vector2(image_plane.Width / 2, image_plane.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                if (Prop_Up)
                    spriteBatch.Draw(image_prop, Plane_Position + new Vector2(-273, 44), null, Color.White, 0, new Vector2(29, 78), 1.0f, SpriteEffects.FlipVertically, 0.0f);
                else
                    spriteBatch.Draw(image_prop, Plane_Position + new Vector2(-273, 44), null, Color.White, 0, new Vector2(29, 16), 1.0f, SpriteEffects.None, 0.0f);
                // During the wait Johnny and the backpack are drawn at the plane; after the first
                // 100 wait frames (wait counter 380) Johnny's normal face is replaced by the Oooh
                // image.
                if (Plane_Wait_Counter > 0)
                {
                    spriteBatch.Draw(image_johnny, Plane_Position + new Vector2(278, 129) - new Vector2(image_plane.Width / 2, image_plane.Height / 2), null, Color.White, 0, new Vector2(image_johnny.Width / 2, image_johnny.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    if (Plane_Wait_Counter > 380)
                    {
                        spriteBatch.Draw(image_johnny, Johnny_Position, null, Color.White, 0, new Vector2(image_johnny.Width / 2, image_johnny.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                        if (!Paused)
                            spriteBatch.Draw(image_hair, Johnny_Position + new Vector2(0, -20) + new Vector2(MyMath.GetRandomInteger(0, 3), 0), null, Color.White, 0, new Vector2(image_hair.Width / 2, image_hair.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                        else
                            spriteBatch.Draw(image_hair, Johnny_Position + new Vector2(0, -20), null, Color.White, 0, new Vector2(image_hair.Width / 2, image_hair.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    }
                    else
                    {
                        spriteBatch.Draw(image_Oooh, Johnny_Position, null, Color.White, 0, new Vector2(image_Oooh.Width / 2, image_Oooh.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                        if (!Paused)
                            spriteBatch.Draw(image_hair, Johnny_Position + new Vector2(0, -25) + new Vector2(MyMath.GetRandomInteger(0, 3), 0), null, Color.White, 0, new Vector2(image_hair.Width / 2, image_hair.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                        else
                            spriteBatch.Draw(image_hair, Johnny_Position + new Vector2(0, -25), null, Color.White, 0, new Vector2(image_hair.Width / 2, image_hair.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    }
                    // The two hands are drawn before and after the backpack, so one sits behind it
                    // and one in front.
                    spriteBatch.Draw(image_hand, Plane_Position + new Vector2(222, 106) - new Vector2(image_plane.Width / 2, image_plane.Height / 2), null, Color.White, 0, new Vector2(image_hand.Width / 2, image_hand.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    if (!Paused)
                        spriteBatch.Draw(image_backpack, Backpack_Position + new Vector2(MyMath.GetRandomInteger(0, 3), 0), null, Color.White, MathHelper.ToRadians(Backpack_Rotation), new Vector2(image_backpack.Width / 2, image_backpack.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(image_backpack, Backpack_Position, null, Color.White, MathHelper.ToRadians(Backpack_Rotation), new Vector2(image_backpack.Width / 2, image_backpack.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(image_hand, Plane_Position + new Vector2(332, 128) - new Vector2(image_plane.Width / 2, image_plane.Height / 2), null, Color.White, 0, new Vector2(image_hand.Width / 2, image_hand.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.Draw(image_johnny, Johnny_Position, null, Color.White, 0, new Vector2(image_johnny.Width / 2, image_johnny.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    if (!Paused)
                        spriteBatch.Draw(image_hair, Johnny_Position + new Vector2(0, -20) + new Vector2(0, MyMath.GetRandomInteger(-4, 0)), null, Color.White, 0, new Vector2(image_hair.Width / 2, image_hair.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(image_hair, Johnny_Position + new Vector2(0, -20), null, Color.White, 0, new Vector2(image_hair.Width / 2, image_hair.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(image_hand, Johnny_Position + new Vector2(-50, 0), null, Color.White, 0, new Vector2(image_hand.Width / 2, image_hand.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(image_hand, Johnny_Position + new Vector2(50, 0), null, Color.White, 0, new Vector2(image_hand.Width / 2, image_hand.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    Line_Draw();
                }
            }
            else
            {
                // The parachute is drawn from the catch animation's end until landing; its scale
                // goes from 0 to 1 over the 15 opening frames, and its origin puts it 15 px above
                // Johnny's centre.
                if (Caught && Caught_Counter == 0 && Safe_Counter > 0)
                    spriteBatch.Draw(image_parachute, Johnny_Position, null, Color.White, 0, new Vector2(image_parachute.Width / 2, image_parachute.Height + 15), MathHelper.Lerp(1, 0, Parachute_Open / Parachute_Open_Max), SpriteEffects.None, 0.0f);
                if (Parachute_Open == 0)
                    spriteBatch.Draw(image_johnny_safe, Johnny_Position, null, Color.White, 0, new Vector2(image_johnny_safe.Width / 2, image_johnny_safe.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                else
                {
                    // Johnny's normal face shows until the backpack passes above the top edge,
                    // which is when the crash sequence begins.
                    if (Backpack_Position.Y >= 0)
                        spriteBatch.Draw(image_johnny, Johnny_Position, null, Color.White, 0, new Vector2(image_johnny.Width / 2, image_johnny.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(image_Oooh, Johnny_Position, null, Color.White, 0, new Vector2(image_Oooh.Width / 2, image_Oooh.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                }
                if (Parachute_Open == 0 || Death_Counter == 0)
                    spriteBatch.Draw(image_hair, Johnny_Position + new Vector2(0, -25), null, Color.White, 0, new Vector2(image_hair.Width / 2, image_hair.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                else
                {
                    if (!Paused)
                        spriteBatch.Draw(image_hair, Johnny_Position + new Vector2(0, -20) + new Vector2(0, MyMath.GetRandomInteger(-4, 0)), null, Color.White, 0, new Vector2(image_hair.Width / 2, image_hair.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(image_hair, Johnny_Position + new Vector2(0, -20), null, Color.White, 0, new Vector2(image_hair.Width / 2, image_hair.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    Line_Draw();
                }
                // During free fall an arrow at the bottom follows the hidden backpack's X; after
                // that the backpack is drawn, with an A prompt whenever it is in catch range.
                if (Catch_Counter > 0)
                    spriteBatch.Draw(image_arrow, new Vector2(Backpack_Position.X, 684 - image_arrow.Height), null, Color.White, 0, new Vector2(image_arrow.Width / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
                else
                {
                    if (!Caught)
                    {
                        spriteBatch.Draw(image_backpack, Backpack_Position, null, Color.White, MathHelper.ToRadians(Backpack_Rotation), new Vector2(image_backpack.Width / 2, image_backpack.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                        if (Vector2.Distance(Backpack_Position, Johnny_Position) < image_johnny.Width / 2 + image_backpack.Width / 2)
                            spriteBatch.Draw(image_control_a, Backpack_Position, null, Color.White, 0, new Vector2(image_control_a.Width / 2, image_control_a.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                    }
                    else
                    {
                        // A caught backpack jitters during the 60-frame catch animation and is
                        // then no longer drawn, because the parachute takes its place.
                        if (Caught_Counter > 0)
                        {
                            if (!Paused)
                                spriteBatch.Draw(image_backpack, Backpack_Position + new Vector2(0, MyMath.GetRandomInteger(-4, 0)), null, Color.White, MathHelper.ToRadians(Backpack_Rotation), new Vector2(image_backpack.Width / 2, image_backpack.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                            else
                                spriteBatch.Draw(image_backpack, Backpack_Position, null, Color.White, MathHelper.ToRadians(Backpack_Rotation), new Vector2(image_backpack.Width / 2, image_backpack.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                        }
                    }
                }
                spriteBatch.Draw(image_hand, Hand_Left_Position, null, Color.White, 0, new Vector2(image_hand.Width / 2, image_hand.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(image_hand, Hand_Right_Position, null, Color.White, 0, new Vector2(image_hand.Width / 2, image_hand.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                // The ground rises from y = 1000 to sit on the bottom edge, over the drift phase
                // on a landing or over the 20 fall frames on a crash.
                if (Parachute_Open == 0)
                    spriteBatch.Draw(image_ground, new Vector2(640, MathHelper.Lerp(720 - image_ground.Height, 1000, Drift_Counter / Drift_Counter_Max)), null, Color.White, 0, new Vector2(image_ground.Width / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
                if (Shit_Counter == 0)
                    spriteBatch.Draw(image_ground, new Vector2(640, MathHelper.Lerp(720 - image_ground.Height, 1000, Fall_Counter / Fall_Counter_Max)), null, Color.White, 0, new Vector2(image_ground.Width / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
            }
            Shrapnel_Draw();
            // Level 1 shows three lesson images for the wait, the jump and the start of free fall;
            // later levels show the same three steps as text.
            if (Level == 1)
            {
                if (Plane_Wait_Counter > 380)
                    spriteBatch.Draw(image_lesson1, new Vector2(640 - image_lesson1.Width / 2, 475 - image_lesson1.Height / 2), Color.White);
                else
                {
                    if (Plane_Wait_Counter <= 380 && Jump_Counter > 0)
                        spriteBatch.Draw(image_lesson2, new Vector2(640 - image_lesson2.Width / 2,475 - image_lesson2.Height / 2), Color.White);
                    else
                    {
                        if (Lesson3_Counter > 0)
                        {
                            // Over the last 60 frames the alpha falls with the counter: 255 at 60,
                            // about 127 at 30, 0 at 0.
                            if (Lesson3_Counter > 60)
                                spriteBatch.Draw(image_lesson3, new Vector2(640 - image_lesson3.Width / 2, 475 - image_lesson3.Height / 2), Color.White);
                            else
                                spriteBatch.Draw(image_lesson3, new Vector2(640 - image_lesson3.Width / 2, 475 - image_lesson3.Height / 2), new Color(255, 255, 255, (int)MathHelper.Lerp(0, 255, Lesson3_Counter / 60)));
                        }
                    }
                }
            }
            else
            {
                if (Plane_Wait_Counter > 380)
                    spriteBatch.DrawString(Font, "LET'S TRY THIS AGAIN", new Vector2(640, 475), Color.Black, 0f, new Vector2(Font.MeasureString("LET'S TRY THIS AGAIN").X / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
                else
                {
                    if (Plane_Wait_Counter <= 380 && Jump_Counter > 0)
                        spriteBatch.DrawString(Font, "READY?", new Vector2(640, 475), Color.Black, 0f, new Vector2(Font.MeasureString("READY?").X / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
                    else
                    {
                        if (Lesson3_Counter > 0)
                        {
                            if (Lesson3_Counter > 60)
                                spriteBatch.DrawString(Font, "GO!", new Vector2(640, 475), Color.Black, 0f, new Vector2(Font.MeasureString("GO!").X / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
                            else
                                spriteBatch.DrawString(Font, "GO!", new Vector2(640, 475), new Color(0, 0, 0, (int)MathHelper.Lerp(0, 255, Lesson3_Counter / 60)), 0f, new Vector2(Font.MeasureString("GO!").X / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
                        }
                    }
                }
            }
            spriteBatch.DrawString(Font, "LEVEL " + Level.ToString(), new Vector2(640, 36), Color.White, 0f, new Vector2(Font.MeasureString("LEVEL " + Level.ToString()).X / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
            if (Paused)
                spriteBatch.DrawString(Font, "PAUSED", new Vector2(64, 36), Color.White, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            // This uses the same end-of-round test as Play_Nav, so the result text appears exactly
            // when A starts to work.
            if (!Caught && Death_Counter == 0 || Caught && Safe_Counter == 0)
            {
                if (!Paused)
                {
                    if (Safe_Counter == 0)
                        spriteBatch.DrawString(Font, "SUCCESS", new Vector2(640, 345), Color.Green, 0f, new Vector2(Font.MeasureString("SUCCESS").X / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.DrawString(Font, "GAME OVER", new Vector2(640, 345), Color.Red, 0f, new Vector2(Font.MeasureString("GAME OVER").X / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
                    spriteBatch.DrawString(Font, "PRESS [A] TO CONTINUE", new Vector2(640, 375), Color.White, 0f, new Vector2(Font.MeasureString("PRESS [A] TO CONTINUE").X / 2, 0), 1.0f, SpriteEffects.None, 0.0f);
                }
            }
            spriteBatch.Draw(image_control_back, new Vector2(1216 - image_control_back.Width, 36 + image_control_back.Height / 2), null, Color.White, 0, new Vector2(0, image_control_back.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(Font, "Quit", new Vector2(1216 - image_control_back.Width - Font.MeasureString("Quit").X - 5, 36 + image_control_back.Height / 2), Text_Color, 0.0f, new Vector2(0, Font.MeasureString("0").Y / 2), 1.0f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Spawns one debris piece at a random X across Johnny's width at his feet, heading within
        /// 45 degrees of the direction given by MyMath.GetVector at angle 0, scaled by
        /// MyMath.Lerp(1, 15), with a starting angle and a spin speed.
        /// </summary>
        private void Shrapnel_Create(Texture2D image)
        {
            Shrapnel.Add(new shrapnel());
            Shrapnel[Shrapnel.Count - 1].Image = image;
            Shrapnel[Shrapnel.Count - 1].Position = new Vector2(MyMath.GetRandomInteger((int)(Johnny_Position.X - image_johnny.Width / 2), (int)(Johnny_Position.X + image_johnny.Width / 2)), Johnny_Position.Y + image_johnny.Height / 2);
            Shrapnel[Shrapnel.Count - 1].Direction = MyMath.GetVector(MathHelper.ToRadians(MyMath.GetRandomInteger(-45, 45))) * MyMath.Lerp(1f, 15f);
            Shrapnel[Shrapnel.Count - 1].Rotation = MyMath.GetRandomInteger(0, 359);
            Shrapnel[Shrapnel.Count - 1].Rot_Speed = MyMath.Lerp(1f, 10f);
        }

        private void Shrapnel_Move()
        {
            for (int i = 0; i < Shrapnel.Count; i++)
            {
                if(Shrapnel[i].Position.Y < 720 - image_ground.Height + 25 || Shrapnel[i].Direction.Y < 0) 
                {
                    Shrapnel[i].Position += Shrapnel[i].Direction;
                    Shrapnel[i].Direction += new Vector2(0, 0.25f);
                    // The spin direction follows the horizontal direction of travel.
                    if (Shrapnel[i].Direction.X > 0)
                        Shrapnel[i].Rotation += Shrapnel[i].Rot_Speed;
                    else
                        Shrapnel[i].Rotation -= Shrapnel[i].Rot_Speed;
                }
            }
        }

        private void Shrapnel_Draw()
        {
            for (int i = 0; i < Shrapnel.Count; i++)
                spriteBatch.Draw(Shrapnel[i].Image, Shrapnel[i].Position, null, Color.White, MathHelper.ToRadians(Shrapnel[i].Rotation), new Vector2(Shrapnel[i].Image.Width / 2, Shrapnel[i].Image.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Scatters every speed line across the screen and gives each a scale from MyMath.Lerp(0.5,
        /// 1), which sets both its size and its speed.
        /// </summary>
        private void Line_Create()
        {
            for (int i = 0; i < Line.Length; i++)
            {
                Line[i].Position = new Vector2(MyMath.GetRandomInteger(0, 1280), MyMath.GetRandomInteger(0,720));
                Line[i].Scale = MyMath.Lerp(0.5f, 1f);
            }
        }

        private void Line_Move()
        {
            for (int i = 0; i < Line.Length; i++)
            {
                // The lines rise 25 × scale px per frame; while the parachute opens their speed
                // falls with the opening counter, reaching 1/15 of full speed on its last frame.
                if (Caught && Caught_Counter == 0 && Parachute_Open > 0)
                    Line[i].Position.Y -= MathHelper.Lerp(0, 25 * Line[i].Scale, Parachute_Open / Parachute_Open_Max);
                else
                    Line[i].Position.Y -= 25 * Line[i].Scale;
                // A line that leaves the top edge comes back just below the bottom edge at a new
                // random X.
                if (Line[i].Position.Y < -(image_line.Height / 2))
                    Line[i].Position = new Vector2(MyMath.GetRandomInteger(0, 1280), 720 + image_line.Height / 2);
            }
        }

        private void Line_Draw()
        {
            for (int i = 0; i < Line.Length; i++)
            {
                // The line alpha goes from 0 to 128 during the jump, from 128 to 0 while the
                // parachute opens, and stays at 128 otherwise.
                if (Jump_Counter > 0)
                    spriteBatch.Draw(image_line, Line[i].Position, null, new Color(255,255,255,(int)MathHelper.Lerp(128,0,Jump_Counter / Jump_Counter_Max)), 0, new Vector2(image_line.Width / 2, image_line.Height / 2), Line[i].Scale, SpriteEffects.None, 0.0f);
                else
                {
                    if (Caught && Caught_Counter == 0 && Parachute_Open > 0)
                        spriteBatch.Draw(image_line, Line[i].Position, null, new Color(255, 255, 255, (int)MathHelper.Lerp(0, 128, Parachute_Open / Parachute_Open_Max)), 0, new Vector2(image_line.Width / 2, image_line.Height / 2), Line[i].Scale, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(image_line, Line[i].Position, null, new Color(255, 255, 255, 128), 0, new Vector2(image_line.Width / 2, image_line.Height / 2), Line[i].Scale, SpriteEffects.None, 0.0f);
                }
            }
        }

        /// <summary>
        /// Back on any of the four pads closes the game from the upsell screen.
        /// </summary>
        private void Upsell_Nav()
        {
            for (int i = 0; i < 4; i++)
            {
                Control = GamePad.GetState((PlayerIndex)i);
                if (Control.Buttons.Back == ButtonState.Pressed)
                    Exit();
            }
        }

        private void Upsell_Draw()
        {
            spriteBatch.Draw(image_help, Vector2.Zero, Color.White);
            spriteBatch.Draw(image_control_back, new Vector2(64, 684 - (image_control_back.Height / 2)), null, Color.White, 0, new Vector2(0, image_control_back.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(Font, "Exit", new Vector2(64 + image_control_back.Width, 684 - (image_control_back.Height / 2)), Text_Color, 0.0f, new Vector2(0, Font.MeasureString("0").Y / 2), 1.0f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// The menu items are icons centred at x = 555, with labels 30 px to the right and rows 40
        /// px apart starting at y = 250.
        /// </summary>
        private void Draw_Main_Menu()
        {
            int x1 = 555;
            int x2 = x1 + 30;
            int space = 40;
            int y = 250;
            spriteBatch.Draw(image_control_a, new Vector2(x1, y), null, Color.White, 0, new Vector2(image_control_a.Width / 2, image_control_a.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(Font, "Play", new Vector2(x2, y), Color.Black, 0.0f, new Vector2(0, Font.MeasureString("0").Y / 2), 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(image_control_lb, new Vector2(x1, y + space), null, Color.White, 0, new Vector2(image_control_lb.Width / 2, image_control_lb.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            if (Music_Is_On)
                spriteBatch.DrawString(Font, "Music (on)", new Vector2(x2, y + space), Color.Green, 0.0f, new Vector2(0, Font.MeasureString("0").Y / 2), 1.0f, SpriteEffects.None, 0.0f);
            else
                spriteBatch.DrawString(Font, "Music (off)", new Vector2(x2, y + space), Color.Red, 0.0f, new Vector2(0, Font.MeasureString("0").Y / 2), 1.0f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Only records where to go; the switch itself happens in FadeScreen once the screen is
        /// fully black.
        /// </summary>
        private void FadeTo(state next_state)
        {
            TargetState = next_state;
            FadeTarget = 255;
        }

        private void FadeScreen()
        {
            // Fade-out goes 0, 25, … 250, then 275 is clamped to 255, which triggers the switch
            // after 11 steps; since 255 is not a multiple of 25, the step always overshoots and
            // the switch fires.
            if (Fade < FadeTarget)
            {
                Fade += 25;
                if (Fade > FadeTarget)
                {
                    Fade = FadeTarget;
                    State = TargetState;
                    if (State == state.Title)
                        Init_Title();
                    if (State == state.Play)
                        Init_Level();
                    // With the target back at 0, the check below starts the fade-in in the same
                    // call: 255 becomes 230, and later steps are clamped at 0.
                    FadeTarget = 0; // fade back in
                }
            }
            if (Fade > FadeTarget)
            {
                Fade -= 25;
                if (Fade <= FadeTarget)
                    Fade = FadeTarget;
            }
        }

        /// <summary>
        /// Only queues the box; Error_Show opens it once the Guide is free.
        /// </summary>
        private void Error_Call(PlayerIndex player, string title, string text, List<string> buttons, MessageBoxIcon alert)
        {
            Error.Player = player;
            Error.Show = true;
            Error.Requested = true;
            Error.Title = title;
            Error.Text = text;
            Error.Buttons = buttons;
            Error.Alert = alert;
        }

        private void Error_Show()
        {
            if (Error.Show)
            {
                // The box opens only once the Guide is closed, and Requested is cleared so it is
                // opened once.
                if (!Guide.IsVisible && Error.Requested)
                {
                    Error.Result = Guide.BeginShowMessageBox(Error.Player,
                        Error.Title,
                        Error.Text,
                        Error.Buttons, 0, MessageBoxIcon.Alert, null, null);
                    Error.Requested = false;
                }
                // The message box call is asynchronous, so the result is polled every Update and
                // the call is ended once it completes; clearing Show then lets navigation resume.
                if (!Error.Requested && Error.Result.IsCompleted)
                {
                    Guide.EndShowMessageBox(Error.Result);
                    Error.Show = false;
                }
            }
        }
    }
}
