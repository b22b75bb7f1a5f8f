/*
 * Runs the game world: the tunnel, the ship, a fixed pool of hoops and the scene lights.
 * Initialise builds the camera, draw target, lights and hoops, then calls Reset. Reset rebuilds or
 * resets the tunnel and ship, parks the hoops, and starts the current speed stage through
 * SetupMilestone. Each update moves the ship, checks for a new speed stage, scrolls the tunnel and
 * recycles hoops that have fallen behind to positions ahead of the furthest hoop. Each stage
 * reseeds the hoop generator, so a stage always produces the same layout.
 */
#region Using Statements
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using Xen;
using Xen.Graphics;
using Xen.Ex.Material;
using Xen.Camera;
#endregion

namespace Charge
{
    public class ChargeXenApp : Xen.Application
    {
        #region Private Variables
        private DrawTargetScreen drawToScreen;
        // The camera that follows the ship
        private Xen.Camera.Camera3D camera;
        // The material lights
        private MaterialLightCollection lights;        
        // The basic light linked list head ( used for the hoop lights )
        Light lightListHead;

        /// <summary>
        /// Fixed pool of hoops that are reused, never recreated. NewHoop moves a passed hoop ahead
        /// of the one at endHoop.
        /// </summary>
        Hoop[] hoops = new Hoop[NUM_HOOPS];
        Vector3[] hoopColors = new Vector3[NUM_HOOPS_COLORS];
        int currentHoopCol;
        Tunnel tunnel;
        Ship ship;
        /// <summary>
        /// Index of the hoop furthest along the course, or -1 after Reset so that the next NewHoop
        /// measures from position 0.
        /// </summary>
        int endHoop;
        /// <summary>
        /// Index of the current speed stage, which SetupMilestone turns into a speed range and a
        /// seed.
        /// </summary>
        int nextMilestone;
        /// <summary>
        /// Speed that CheckMilestone compares against the ship to move on to the next stage.
        /// </summary>
        float nextMilestoneSpeed;

        public const float MIN_HOOP_GAP = 120.0f;// Hoop gap distance ( the hoops are 200.0f wide and 10.0f long )
        public const float MAX_HOOP_GAP = 130.0f;// Hoop gap distance ( the hoops are 200.0f wide and 10.0f long )
        public const float HOOPS_REMAIN_BEHIND = 60.0f; // How much behind the ship before we remove them
        public const float TUNNEL_SIZE = 20.0f;// Height and width of the tunel quads in 3DSMax units
        /// <summary>
        /// Hoop centres are drawn uniformly in -5.5 to 5.5 on both cross axes of the tunnel.
        /// </summary>
        public const float HOOP_POS_MAX = 5.5f; // Maximal distance from center of tunnel
        public const float SHIP_POS_MAXUP = 8.5f; // Maximal ship distance for up / down in local co-ords
        public const float SHIP_POS_MAXSIDE = 8.0f; // Maximal ship distance for left / sight in local co-ords
        public const int NUM_HOOPS = 6; // Number of actual hoops in use
        public const int NUM_HOOPS_COLORS = 6; // Number of hoop colors
        #endregion

        #region Public Functions
        public ChargeXenApp( )
        {
            lightListHead = null;
            currentHoopCol = 0;
            nextMilestone = 0;
            // Stays far above any ship speed until SetupMilestone sets the real threshold.
            nextMilestoneSpeed = 10000.0f;

            // NewHoop hands these colours out in turn, wrapping after the sixth.
            hoopColors[0] = new Vector3( 0.8f, 0.0f, 0.0f );
            hoopColors[1] = new Vector3( 0.6f, 0.3f, 0.0f );
            hoopColors[2] = new Vector3( 1.0f, 1.0f, 0.0f );
            hoopColors[3] = new Vector3( 0.0f, 1.0f, 0.0f );
            hoopColors[4] = new Vector3( 0.3f, 0.6f, 1.0f );
            hoopColors[5] = new Vector3( 0.4f, 0.2f, 1.0f );

            // Stage n runs from the entry before it (or 50 for stage 0) up to this entry; stage 1,
            // for example, runs from 100 to 200 mph.
            milestoneSpeeds[0] = 100.0f;
            milestoneSpeeds[1] = 200.0f;
            milestoneSpeeds[2] = 250.0f;
            milestoneSpeeds[3] = 300.0f;
            milestoneSpeeds[4] = 350.0f;
            milestoneSpeeds[5] = 375.0f;
            milestoneSpeeds[6] = 400.0f;
            milestoneSpeeds[7] = 420.0f;
            milestoneSpeeds[8] = 440.0f;
            milestoneSpeeds[9] = 460.0f;
            milestoneSpeeds[10] = 480.0f;
            milestoneSpeeds[11] = 490.0f;
            milestoneSpeeds[12] = 500.0f;
            milestoneSpeeds[13] = 510.0f;
            milestoneSpeeds[14] = 520.0f;
            milestoneSpeeds[15] = 530.0f;
            milestoneSpeeds[16] = 540.0f;
            milestoneSpeeds[17] = 550.0f;
            milestoneSpeeds[18] = 560.0f;
            milestoneSpeeds[19] = 570.0f;

            // Each stage is seeded with its whole-number speed, so stage 2 always seeds with 250
            // and always builds the same hoop layout.
            for ( int i = 0; i < NUM_MILESTONES; i++ )
                milestoneSeeds[i] = ( int )milestoneSpeeds[i];

            tunnel = null;
            ship = null;
        }

        /// <summary>
        /// Initialise the game world and set up the camera and lights
        /// </summary>
        protected override void Initialise( )
        {
            // Create the camera
            camera = new Xen.Camera.Camera3D();

            // Draw skips all rendering until DrawOn is set again.
            DrawOn = false;
            // Create the draw state
            drawToScreen = new DrawTargetScreen( this, camera );
                        
            // Specify the clear colour
            drawToScreen.ClearBuffer.ClearColour = new Color( 10, 10, 20 );

            // Create the lightsource
            lights = new MaterialLightCollection();
            lights.AmbientLightColour = new Color( 40, 40, 

                                                   80 ).ToVector3();

            // Create the lights for the scene
            Vector3[] lp = new Vector3[ 2 ]
            {
                new Vector3( 0.0f, 30.0f,  2.0f ),
                new Vector3( 0.0f, -30.0f, 2.0f )
            };

            for ( int i = 0; i < lp.Length; ++i )
            {
                float range = 15.0f;
                Color diffuseColour = Color.LightYellow;
                Color specularColour = Color.WhiteSmoke;
                bool enabled = i < 2;

                IMaterialPointLight light = lights.AddPointLight( enabled, lp[ i ], range, diffuseColour, specularColour );
                light.ConstantAttenuation = 0.25f;
            } 

            for ( int i = 0; i < NUM_HOOPS; i++ )
            {
                // Hoops start parked at Y -100. UpdateHoops places each one ahead once it is more
                // than HOOPS_REMAIN_BEHIND behind the ship.
                hoops[i] = new Hoop( ChargeGame.TheXen.Content, new Vector3( 0.0f, -100.0f, 0.0f ), 5.0f, 0.6f );
                ChargeGame.TheXen.DrawToScreen.Add( hoops[i] );

                // Each hoop's light joins the linked list that AddToLightList maintains.
                ChargeGame.TheXen.AddToLightList( hoops[i].HoopLight );
            }
            // Setup initial game state
            Reset(false);
        }

        /// <summary>
        /// Appends the light to the tail by walking the NextLight links from the head, so each add
        /// walks the whole list. On an empty list the light becomes the head.
        /// </summary>
        public void AddToLightList( Light light )
        {
            // Simple linked list add to tail
            if ( lightListHead == null )
            {
                lightListHead = light;
                return;
            }

            Light current = lightListHead;
            while ( current.NextLight != null )
                current = current.NextLight;

            current.NextLight = light;
        }
        /// <summary>
        /// Clears every NextLight link before dropping the head, so no light keeps a chain to the
        /// others.
        /// </summary>
        public void EmptyLightList()
        {
            Light current = lightListHead;
            while ( current != null )
            {
                Light temp = current;
                current = temp.NextLight;

                temp.NextLight = null;
            }
            lightListHead = null;
        }
        /// <summary>
        /// The eye sits at the ship, looking one unit along the ship's rotated +Y, which is down
        /// the tunnel. The ship's rotated +Z is used as up, so the view rolls with the ship.
        /// </summary>
        void UpdateCamera( DrawState state)
        {
            Vector3 offset = new Vector3( 0.0f, 1.0f, 0.0f );
            offset = Vector3.Transform( offset, this.Ship.Rotation );

            Vector3 lookAt = ship.Position + offset;
            Vector3 eye = ship.Position;

            Vector3 camNormal = new Vector3( 0.0f, 0.0f, 1.0f );
            camNormal = Vector3.Transform( camNormal, this.Ship.Rotation );

            camera.LookAt( lookAt, eye, camNormal );
        }
        /// <summary>
        /// When speed passes the threshold, SetupMilestone sets the speed back to the start of the
        /// new stage, which is the old threshold. For example, passing 100 mph in stage 0 gives
        /// stage 1 at 100 mph with 200 as the next target.
        /// </summary>
        void CheckMilestone()
        {
            if ( this.Ship.SpeedMph > nextMilestoneSpeed )
            {
                nextMilestone++;
                SetupMilestone( nextMilestone );

                ChargeGame.MainScreen.SpeedLocked();
            }
            // In trial mode, going above 450 mph ends the trial by forcing a crash.
            if ( this.Ship.SpeedMph > 450.0f && Guide.IsTrialMode )
            {
                ChargeGame.TheGame.TrialOver = true;
                this.Ship.Crash();
            }
        }
        /// <summary>
        /// The ship moves only while running and while the Guide overlay is hidden.
        /// </summary>
        protected override void Update(Xen.UpdateState state)
        {
            if ( Running && !Guide.IsVisible )
            {
                ship.Update( state );
            }
            // Stage checks and hoop recycling are skipped while a crash is playing out
            // (CrashingTime > 0).
            if (ship.CrashingTime <= 0.0f)
            {
                CheckMilestone();
            }
            // The tunnel always updates, using a point 40 units behind the ship.
            tunnel.Update( state, ship.Position.Y - 40.0f );

            if ( ship.CrashingTime <= 0.0f )
                UpdateHoops();
        }
        protected override void Draw(Xen.DrawState state)
        {
            if ( DrawOn )
            {
                // Update the camera to follow the ship
                UpdateCamera(state);

                // Draw to the screen.
                drawToScreen.Draw( state );
            }
        }
        /// <summary>
        /// Each new hoop is placed 120 to 130 units past the current end hoop, or past 0 when
        /// endHoop is -1. Because hoopRandom is reseeded for each stage, the order of the draws
        /// below fixes the layout.
        /// </summary>
        public void NewHoop( int idx )
        {
            float lastPos = 0.0f;
            // Figure out if this is the first hoop, or if we should get above the last one
            if ( endHoop >= 0 )
                lastPos = hoops[endHoop].Position.Y;

            lastPos += MIN_HOOP_GAP + ((float)hoopRandom.NextDouble() * 10.0f);
            
            // Figure out this hoop z, x ( the course runs along y )
            float zpos = -HOOP_POS_MAX + (float)(hoopRandom.NextDouble()*2.0*HOOP_POS_MAX);
            float xpos = -HOOP_POS_MAX + (float)(hoopRandom.NextDouble()*2.0*HOOP_POS_MAX);

            hoops[idx].Position = new Vector3( xpos, lastPos, zpos );
            hoops[idx].material.EmissiveColour = hoopColors[currentHoopCol];

            hoops[idx].HoopLight.Position = hoops[idx].Position;

            // The light colour matches the emissive palette entry as bytes; for example, 0.8
            // becomes 204.
            byte r = (byte)( 255.0f * hoopColors[currentHoopCol].X );
            byte g = (byte)( 255.0f * hoopColors[currentHoopCol].Y );
            byte b = (byte)( 255.0f * hoopColors[currentHoopCol].Z );

            hoops[idx].HoopLight.LightColor = new Color( r, g, b );
            // Next excludes its upper bound, so each specular channel is between 150 and 254.
            hoops[idx].HoopLight.LightSpecularColour = new Color( hoopRandom.Next( 150, 255 ),
                                                    hoopRandom.Next( 150, 255 ),
                                                    hoopRandom.Next( 150, 255 ) );
            currentHoopCol++;

            if ( currentHoopCol >= NUM_HOOPS_COLORS )
                currentHoopCol = 0;

            hoops[idx].bPast = false;
            // Marks this hoop as the new end, so hoops recycled later in the same pass line up
            // behind it in turn.
            endHoop = idx;
        }
        #endregion

        #region Private Functions
        #region Dificulty management lookup tables
        float[] milestoneSpeeds = new float[NUM_MILESTONES];
        int[] milestoneSeeds = new int[NUM_MILESTONES];
        public const int NUM_MILESTONES = 20;
        public const float INCREASE_AFTER_MILESTONES = 5.0f; // Speed increase is capped to 5 MPH/second after milestone is passed
        #endregion
        /// <summary>
        /// Within the table, stage n runs from milestoneSpeeds[n-1] (50 for stage 0) to
        /// milestoneSpeeds[n]. Beyond stage 19, stages are 5 mph wide from 570; stage 22, for
        /// example, runs from 580 to 585 with seed 580.
        /// </summary>
        public void SetupMilestone( int num )
        {
            float prevMileStone = 50.0f;
            float mileStone = milestoneSpeeds[0];
            int seed = 567;

            if ( num < NUM_MILESTONES )
            {
                mileStone = milestoneSpeeds[num];
                if ( num > 0 )
                    prevMileStone = milestoneSpeeds[num - 1];

                seed = milestoneSeeds[num];
            }
            else
            {
                prevMileStone = milestoneSpeeds[19] + ( ( num - NUM_MILESTONES ) * INCREASE_AFTER_MILESTONES );
                mileStone = prevMileStone + INCREASE_AFTER_MILESTONES;
                seed = ( int )prevMileStone;
            }
            float diff = mileStone - prevMileStone;
            if ( num == 0 ) // Add a bit so that second milestone is reached
                diff += 10.0f;

            // Acceleration is 5% of the stage width per second. Stage 1 gives 100 × 0.05 = 5
            // mph/s, stage 0 gives (50 + 10) × 0.05 = 3 mph/s, and stages past the table give 0.25
            // mph/s.
            float speedincPerSec = diff * 0.01f * 5.0f;
            ship.SpeedIncreasePerSec = speedincPerSec;
            // The ship restarts the stage at its lower speed bound.
            ship.SpeedMph = prevMileStone;

            nextMilestoneSpeed = mileStone;

            hoopRandom = new Random( seed ); // Random level generator ( continuous for all hoop status )
        }
        /// <summary>
        /// A retry keeps the current stage, so the player restarts at that stage's starting speed.
        /// A fresh start goes back to stage 0.
        /// </summary>
        public void Reset(bool retry)
        {
            currentHoopCol = 0;
            // Create the tunnel
            if ( tunnel == null )
                tunnel = new Tunnel( 1, 32, TUNNEL_SIZE, 3 );
            else
                tunnel.Reset();

            if ( ship == null )
                ship = new Ship();
            else
                ship.Reset();

            for ( int i = 0; i < NUM_HOOPS; i++ )
                hoops[i].Position = new Vector3(0.0f, -100.0f, 0.0f );

            // With this at -1, the first hoop that UpdateHoops places is measured from position 0.
            endHoop = -1;

            if ( !retry )
            {
                nextMilestone = 0;
            }

            // This must come before UpdateHoops, because NewHoop draws from the hoopRandom created
            // here.
            SetupMilestone( nextMilestone );

            UpdateHoops();

            // The world stays idle until something sets Running again.
            Running = false;
        }
        public void UpdateHoops()// Works out if hoops are out of scope, and if so block them reset them ( difficulty )
        {
            // Hoops more than 60 units behind the ship count as passed.
            float pastYLimit = ship.Position.Y - HOOPS_REMAIN_BEHIND;

            for ( int i = 0; i < NUM_HOOPS; i++ )
            {
                // Collisions count only while running and when ChargeGame.CANT_DIE is false.
                if ( !ChargeGame.CANT_DIE && Running && hoops[i].CheckCollisions( ship.Position ) )
                {// Player crashed
                    if ( Guide.IsTrialMode )
                    {
                        ChargeGame.TheGame.NumCrashes++;
                        // In trial mode the fourth crash ends the trial.
                        if ( ChargeGame.TheGame.NumCrashes > 3 )
                        {
                            ChargeGame.TheGame.TrialOver = true;
                        }
                    }

                    ship.Crash();
                    // Returning here leaves the remaining hoops unchecked and unrecycled for this
                    // frame.
                    return;
                }

                // Reposition the hoop if its gone past ( hoop z direction is along y actually ) 
                if ( hoops[i].Position.Y < pastYLimit )
                {
                    NewHoop( i );
                }
            }
        }
        #endregion

        public DrawTargetScreen DrawToScreen
        {
            set { drawToScreen = value; }
            get { return drawToScreen; }
        }

        public Light LightListHead
        {
            set { lightListHead = value; }
            get { return lightListHead; }
        }
        /// <summary>
        /// Created by SetupMilestone, which reseeds it for each stage.
        /// </summary>
        private System.Random hoopRandom;
        private bool drawOn;
        public bool DrawOn
        {
            set { drawOn = value; }
            get { return drawOn; }
        }
        bool running;
        public bool Running 
        {
            set { running = value; }
            get { return running; }
        }
        public Ship Ship
        {
            set { ship = value; }
            get { return ship; }
        }
        public float NextMilestoneSpeed
        {
            set { nextMilestoneSpeed = value; }
            get { return nextMilestoneSpeed; }
        }
    }
}
