/*
 * Defines four Character subclasses and the Map that spawns one of them. Each character
 * constructor loads its .jpchar file with a starting animation, binds keys, sets physics constants
 * and subscribes to the animation player's events. Update runs the base class first, then
 * EjecuteInEachFrame with the current animation name, frame label and key frame number. ChrSOCCER,
 * ChrVOLLEY and ChrBASKET share the same logic: in GIRANDO they move right, die on certain tile
 * hits or below the BOTTOM flag, and swap tile layers on solid tiles and springs. Map opens its
 * map file, places SOCCER_1, and its CrearCharacter overloads turn a class string into a
 * registered character.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Loads ENERGYBAR.jpchar starting in BILLYFLAME; every per-animation branch in its handlers is
    /// empty, so its behaviour comes from the base Character plus the physics values set in the
    /// constructor.
    /// </summary>
    public class ChrENERGYBAR : Character
    {
        public ChrENERGYBAR(Game1 game, XNAMap mapa, Character parentCharacter)
            : base(game, "ENERGYBAR", "Imagenes\\", "Caracteres\\ENERGYBAR.jpchar", "BILLYFLAME", true, parentCharacter)
        {
            // Mapa is assigned before anything else so later code in this class can use it.
            this.Mapa = mapa;

            // Per-instance key layout, identical in each class here: arrow keys for direction, W
            // attack, Q jump, E secondary.
            KeyboardAssignation.Up = Keys.Up;
            KeyboardAssignation.Down = Keys.Down;
            KeyboardAssignation.Left = Keys.Left;
            KeyboardAssignation.Right = Keys.Right;
            KeyboardAssignation.Attack = Keys.W;
            KeyboardAssignation.Jump = Keys.Q;
            KeyboardAssignation.Secondary = Keys.E;
            


            // Both events use FrameReachedDelegate, so each handler receives the animation name,
            // the frame label and the key frame number.
            this.SecuenciaPlayer.CurrentSecHasChanged += new XnaSecuenciaPlayer.FrameReachedDelegate(SecuenciaPlayer_CurrentSecHasChanged);
            this.SecuenciaPlayer.FrameReached += new XnaSecuenciaPlayer.FrameReachedDelegate(SecuenciaPlayer_FrameReached);
            m_className = "ChrENERGYBAR";
            

            this.CharFileFacingLeft = false;
            this.Floating = false;

            // Lower gravity (0.5 against 1.0) and non-zero friction (0.6 against 0.0) than the
            // other three classes, with a slower walk of 1.0 acceleration up to 5.0.
            Gravity= 0.5f;
            WalkAcceleration= 1.0f;
            WalkMaxSpeed= 5.0f;
            Friction= 0.6;
            RunAcceleration= 0.6;
            RunMaxSpeed= 10.0f;

            CharacterScale = 1.0f;
            Zoom = 1;


        }

        private void SecuenciaPlayer_FrameReached(string AnimationName, string FrameReached, int KeyFrameNumber)
        {

            if (AnimationName == "BILLYFLAME")
            {

            }

            if (AnimationName == "CITIZEN")
            {

            }



        }

        private void SecuenciaPlayer_CurrentSecHasChanged(string AnimationName, string FrameReached, int KeyFrameNumber)
        {
            if (AnimationName == "BILLYFLAME")
            {
               
            }

            if (AnimationName == "CITIZEN")
            {
            }
        }


        public override void GotHit(Character chr, HitPoint hHitYou, HitPoint hGotHit, AttackInfoClass attack, Vector2 direction)
        {
            
        }

        public override void OnHitSomeone(Character chr, HitPoint hYouHit, HitPoint hYours, AttackInfoClass attack)
        {
            
        }
        
        public override void Update(GameTime gameTime)
        {
            // base.Update runs first so the per-frame checks read the animation and state it
            // leaves for this frame.
            base.Update(gameTime);

            EjecuteInEachFrame(this.SecuenciaPlayer.NombreDeSecActual, this.SecuenciaPlayer.CurrentFrameLabel, this.SecuenciaPlayer.CurrentKeyFrameNumber);

        }

        private void EjecuteInEachFrame(string AnimationName, string FrameReached, int KeyFrameNumber)
        {

            if (AnimationName == "BILLYFLAME")
            {

            }

            if (AnimationName == "CITIZEN")
            {

            }



        }

    }

    /// <summary>
    /// Loads SOCCER.jpchar starting in GIRANDO; the only class that Map.CrearCharacter builds.
    /// </summary>
    public class ChrSOCCER : Character
    {
        public ChrSOCCER(Game1 game, XNAMap mapa, Character parentCharacter)
            : base(game, "SOCCER", "Imagenes\\", "Caracteres\\SOCCER.jpchar", "GIRANDO", true, parentCharacter)
        {
            this.Mapa = mapa;

            KeyboardAssignation.Up = Keys.Up;
            KeyboardAssignation.Down = Keys.Down;
            KeyboardAssignation.Left = Keys.Left;
            KeyboardAssignation.Right = Keys.Right;
            KeyboardAssignation.Attack = Keys.W;
            KeyboardAssignation.Jump = Keys.Q;
            KeyboardAssignation.Secondary = Keys.E;
            


            this.SecuenciaPlayer.CurrentSecHasChanged += new XnaSecuenciaPlayer.FrameReachedDelegate(SecuenciaPlayer_CurrentSecHasChanged);
            this.SecuenciaPlayer.FrameReached += new XnaSecuenciaPlayer.FrameReachedDelegate(SecuenciaPlayer_FrameReached);
            m_className = "ChrSOCCER";
            

            this.CharFileFacingLeft = false;
            this.Floating = false;

            // WalkAcceleration equals WalkMaxSpeed (6.0) and Friction is 0, matching the
            // horizontal speed of 6 forced each frame in GIRANDO.
            Gravity= 1.0f;
            WalkAcceleration= 6.0f;
            WalkMaxSpeed= 6.0f;
            Friction= 0.0f;
            RunAcceleration= 0.6;
            RunMaxSpeed= 10.0f;

            CharacterScale = 1.0f;
            Zoom = 1;

            // HITPOINT1 is registered as the down, front and back limit; LINEA2 to LINEA7 are
            // added to LimitMap.
            this.LimitDown.Add("HITPOINT1");
            this.LimitFront.Add("HITPOINT1");
            this.LimitBack.Add("HITPOINT1");

            this.LimitMap.Add("LINEA2");
            this.LimitMap.Add("LINEA3");
            this.LimitMap.Add("LINEA4");
            this.LimitMap.Add("LINEA5");
            this.LimitMap.Add("LINEA6");
            this.LimitMap.Add("LINEA7");

            // Sets the zoom on the shared map, not just on this character, so creating one resets
            // the map's zoom to 1.
            Mapa.Zoom = 1;

        }

        private void SecuenciaPlayer_FrameReached(string AnimationName, string FrameReached, int KeyFrameNumber)
        {

            if (AnimationName == "GIRANDO")
            {

            }

            // Death runs on frame events: at the START label the character floats and stops, so
            // gravity no longer pulls it; at key frame 3 it is deactivated.
            if (AnimationName == "DIE")
            {

                if (FrameReached == "START")
                {

                    // Floating is set before the speeds are zeroed, so the character stays where
                    // it died instead of falling.
                    this.Floating = true;

                    DireccionX = 0;
                    DireccionY = 0;

                }

                // Tested separately from the label check, so a single event can match both
                // conditions.
                if (KeyFrameNumber == 3)
                {
                    this.Active = false;
                }

            }

            if (AnimationName == "QUIETO")
            {

            }



        }

        private void SecuenciaPlayer_CurrentSecHasChanged(string AnimationName, string FrameReached, int KeyFrameNumber)
        {
            if (AnimationName == "GIRANDO")
            {
                
            }

            if (AnimationName == "DIE")
            {
            }

            if (AnimationName == "QUIETO")
            {
                
            }



        }

        

        public override void GotHit(Character chr, HitPoint hHitYou, HitPoint hGotHit, AttackInfoClass attack, Vector2 direction)
        {
          
        }

        public override void OnHitSomeone(Character chr, HitPoint hYouHit, HitPoint hYours, AttackInfoClass attack)
        {
           
        }
        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            EjecuteInEachFrame(this.SecuenciaPlayer.NombreDeSecActual, this.SecuenciaPlayer.CurrentFrameLabel, this.SecuenciaPlayer.CurrentKeyFrameNumber);

        }

        private void EjecuteInEachFrame(string AnimationName, string FrameReached, int KeyFrameNumber)
        {

            // Main state: runs every frame while GIRANDO plays and decides between jumping, dying
            // and changing tiles.
            if (AnimationName == "GIRANDO")
            {

                // Reset every frame, so anything that changes horizontal speed lasts one frame at
                // most.
                DireccionX = 6;


                // Re-applied on every frame the jump key is held, not just when it is first
                // pressed.
                if (this.KeyJumpHold)
                {
                    SetJump(16);
                }


                // Needs a map flag named BOTTOM; a larger Y than the flag means the character is
                // below it. For example, flag Y 5000 and position Y 5010 starts DIE and skips the
                // tile checks.
                if (Mapa.Flag("BOTTOM").Position.Y < this.Position.Y)
                {
                    this.GotoAnim("DIE", "START");
                    return;
                }



                // Order matters: a spring wins even on a ceiling or wall hit, then ceiling death,
                // then a wall ahead. For example, wall tile X 200 and position X 180 means the
                // tile is ahead and the character dies. A tile at X 150 falls through to the
                // hardness check below.
                if(HittingMap)
                {
                    TileGrid.Tile t = TileHit;
                    if (t.Dureza == TileGrid.EnumDureza.SpringUp)
                    {

                        HitSpring();
                        CambiarColor();
                        return;
                    }
                    else if(HittingCeiling)
                    {
                        this.GotoAnim("DIE", "START");


                         return;
                    }
                    else if (HittingWall)
                    {
                        if (t.AbsolutePosition.X > this.Position.X)
                        {
                            this.GotoAnim("DIE", "START");


                            return;
                        }
                    }

                    // Reached by floor hits and by wall hits from behind: any tile hardness except
                    // Solid kills, and a Solid tile gets its second layer.
                    if (TileHit.Dureza != TileGrid.EnumDureza.Solid)
                    {
                        this.GotoAnim("DIE", "START");
                    }
                    else
                    {
                        CambiarColor();
                    }


                }

            }

            // The DIE branch is empty here because dying is handled in
            // SecuenciaPlayer_FrameReached.
            if (AnimationName == "DIE")
            {

            }

            // Reads input only on key frame 1. Up or held attack jumps with strength 16; Down
            // calls GotoBeginning and zeroes both speeds. Both can happen on the same frame.
            if (AnimationName == "QUIETO")
            {

                if (KeyFrameNumber==1)
                {
                    if(KeyUp || KeyAttackHold)
                    {
                        SetJump(16);
                    }
                    if (KeyDown)
                    {
                        GotoBeginning();
                        DireccionX = 0;
                        DireccionY = 0;
                    }

                }

            }



        }

        

        /// <summary>
        /// Switches the hit tile to its second sprite layer and refreshes it with Update; a tile
        /// with no SpriteLayer2 is left untouched and not updated.
        /// </summary>
        private void CambiarColor()
        {

            if (TileHit.SpriteLayer2 != null)
            {
                TileGrid.Tile t = TileHit;
                if (t.SpriteLayer2 != null)
                {
                    t.SelectedLayer = 2;
                }
                t.Update();
            }
        }

        /// <summary>
        /// Has no body, so a Down press in QUIETO only zeroes the speeds.
        /// </summary>
        private void GotoBeginning()
        {
        }

        /// <summary>
        /// Changes the tile one grid row above the spring rather than the spring itself. For
        /// example, a spring at grid (10, 20) changes tile (10, 19). The spring must have a row
        /// above it. The caller then runs CambiarColor on the spring tile.
        /// </summary>
        private void HitSpring()
        {

            TileGrid.Tile t = TileHit;

            t = TileHit.Parent.TileMap[t.Position.X, t.Position.Y - 1];

            t.SelectedLayer = 2;
            t.Update();
            // Sets vertical speed to -40 directly, a stronger upward push than SetJump(16);
            // negative Y is upward, as the BOTTOM check implies.
            DireccionY = -40;
        }
    }

    /// <summary>
    /// Same behaviour and physics as ChrSOCCER; only the name, the .jpchar file and m_className
    /// differ.
    /// </summary>
    public class ChrVOLLEY : Character
    {
        public ChrVOLLEY(Game1 game, XNAMap mapa, Character parentCharacter)
            : base(game, "VOLLEY", "Imagenes\\", "Caracteres\\VOLLEY.jpchar", "GIRANDO", true, parentCharacter)
        {
            this.Mapa = mapa;

            KeyboardAssignation.Up = Keys.Up;
            KeyboardAssignation.Down = Keys.Down;
            KeyboardAssignation.Left = Keys.Left;
            KeyboardAssignation.Right = Keys.Right;
            KeyboardAssignation.Attack = Keys.W;
            KeyboardAssignation.Jump = Keys.Q;
            KeyboardAssignation.Secondary = Keys.E;
            


            this.SecuenciaPlayer.CurrentSecHasChanged += new XnaSecuenciaPlayer.FrameReachedDelegate(SecuenciaPlayer_CurrentSecHasChanged);
            this.SecuenciaPlayer.FrameReached += new XnaSecuenciaPlayer.FrameReachedDelegate(SecuenciaPlayer_FrameReached);
            m_className = "ChrVOLLEY";
            

            this.CharFileFacingLeft = false;
            this.Floating = false;

            // Same physics values as ChrSOCCER; a change to one class must be copied to the others
            // to keep them alike.
            Gravity= 1.0f;
            WalkAcceleration= 6.0f;
            WalkMaxSpeed= 6.0f;
            Friction= 0.0f;
            RunAcceleration= 0.6;
            RunMaxSpeed= 10.0f;

            CharacterScale = 1.0f;
            Zoom = 1;

            // Same HITPOINT1 limits and LINEA2 to LINEA7 map lines as ChrSOCCER.
            this.LimitDown.Add("HITPOINT1");
            this.LimitFront.Add("HITPOINT1");
            this.LimitBack.Add("HITPOINT1");

            this.LimitMap.Add("LINEA2");
            this.LimitMap.Add("LINEA3");
            this.LimitMap.Add("LINEA4");
            this.LimitMap.Add("LINEA5");
            this.LimitMap.Add("LINEA6");
            this.LimitMap.Add("LINEA7");

            Mapa.Zoom = 1;

        }

        private void SecuenciaPlayer_FrameReached(string AnimationName, string FrameReached, int KeyFrameNumber)
        {

            if (AnimationName == "GIRANDO")
            {

            }

            // Same two-step death: stop and float at START, deactivate at key frame 3.
            if (AnimationName == "DIE")
            {

                if (FrameReached == "START")
                {

                    this.Floating = true;

                    DireccionX = 0;
                    DireccionY = 0;

                }

                if (KeyFrameNumber == 3)
                {
                    this.Active = false;
                }

            }

            if (AnimationName == "QUIETO")
            {

            }



        }

        private void SecuenciaPlayer_CurrentSecHasChanged(string AnimationName, string FrameReached, int KeyFrameNumber)
        {
            if (AnimationName == "GIRANDO")
            {
                
            }

            if (AnimationName == "DIE")
            {
            }

            if (AnimationName == "QUIETO")
            {
                
            }



        }

        
       
        public override void GotHit(Character chr, HitPoint hHitYou, HitPoint hGotHit, AttackInfoClass attack, Vector2 direction)
        {
          
        }

        public override void OnHitSomeone(Character chr, HitPoint hYouHit, HitPoint hYours, AttackInfoClass attack)
        {
           
        }
       

        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            EjecuteInEachFrame(this.SecuenciaPlayer.NombreDeSecActual, this.SecuenciaPlayer.CurrentFrameLabel, this.SecuenciaPlayer.CurrentKeyFrameNumber);

        }

        private void EjecuteInEachFrame(string AnimationName, string FrameReached, int KeyFrameNumber)
        {

            // Same GIRANDO sequence as ChrSOCCER: forced speed 6, jump on held key, BOTTOM check,
            // then the ordered tile checks.
            if (AnimationName == "GIRANDO")
            {

                DireccionX = 6;


                if (this.KeyJumpHold)
                {
                    SetJump(16);
                }


                // Also relies on a map flag named BOTTOM.
                if (Mapa.Flag("BOTTOM").Position.Y < this.Position.Y)
                {
                    this.GotoAnim("DIE", "START");
                    return;
                }



                // Spring first, then ceiling, then a wall tile ahead on X; any other hit dies
                // unless the tile is Solid.
                if(HittingMap)
                {
                    TileGrid.Tile t = TileHit;
                    if (t.Dureza == TileGrid.EnumDureza.SpringUp)
                    {

                        HitSpring();
                        CambiarColor();
                        return;
                    }
                    else if(HittingCeiling)
                    {
                        this.GotoAnim("DIE", "START");


                         return;
                    }
                    else if (HittingWall)
                    {
                        if (t.AbsolutePosition.X > this.Position.X)
                        {
                            this.GotoAnim("DIE", "START");


                            return;
                        }
                    }

                    if (TileHit.Dureza != TileGrid.EnumDureza.Solid)
                    {
                        this.GotoAnim("DIE", "START");
                    }
                    else
                    {
                        CambiarColor();
                    }


                }

            }

            if (AnimationName == "DIE")
            {

            }

            // Key frame 1 only: Up or held attack jumps, Down stops the character.
            if (AnimationName == "QUIETO")
            {

                if (KeyFrameNumber==1)
                {
                    if(KeyUp || KeyAttackHold)
                    {
                        SetJump(16);
                    }
                    if (KeyDown)
                    {
                        GotoBeginning();
                        DireccionX = 0;
                        DireccionY = 0;
                    }

                }

            }



        }

        

        /// <summary>
        /// Uses layer 2 only when the tile has a SpriteLayer2, and updates it only in that case.
        /// </summary>
        private void CambiarColor()
        {

            if (TileHit.SpriteLayer2 != null)
            {
                TileGrid.Tile t = TileHit;
                if (t.SpriteLayer2 != null)
                {
                    t.SelectedLayer = 2;
                }
                t.Update();
            }
        }

        private void GotoBeginning()
        {
        }

        /// <summary>
        /// Changes the tile one row above the spring, then launches the character upward with
        /// DireccionY -40.
        /// </summary>
        private void HitSpring()
        {

            TileGrid.Tile t = TileHit;

            t = TileHit.Parent.TileMap[t.Position.X, t.Position.Y - 1];

            t.SelectedLayer = 2;
            t.Update();
            DireccionY = -40;
        }
    }

    /// <summary>
    /// Same behaviour as ChrSOCCER and ChrVOLLEY, loaded from BASKET.jpchar starting in GIRANDO.
    /// </summary>
    public class ChrBASKET : Character
    {
        public ChrBASKET(Game1 game, XNAMap mapa, Character parentCharacter)
            : base(game, "BASKET", "Imagenes\\", "Caracteres\\BASKET.jpchar", "GIRANDO", true, parentCharacter)
        {
            this.Mapa = mapa;

            KeyboardAssignation.Up = Keys.Up;
            KeyboardAssignation.Down = Keys.Down;
            KeyboardAssignation.Left = Keys.Left;
            KeyboardAssignation.Right = Keys.Right;
            KeyboardAssignation.Attack = Keys.W;
            KeyboardAssignation.Jump = Keys.Q;
            KeyboardAssignation.Secondary = Keys.E;
            


            this.SecuenciaPlayer.CurrentSecHasChanged += new XnaSecuenciaPlayer.FrameReachedDelegate(SecuenciaPlayer_CurrentSecHasChanged);
            this.SecuenciaPlayer.FrameReached += new XnaSecuenciaPlayer.FrameReachedDelegate(SecuenciaPlayer_FrameReached);
            m_className = "ChrBASKET";
            

            this.CharFileFacingLeft = false;
            this.Floating = false;

            Gravity= 1.0f;
            WalkAcceleration= 6.0f;
            WalkMaxSpeed= 6.0f;
            Friction= 0.0f;
            RunAcceleration= 0.6;
            RunMaxSpeed= 10.0f;

            CharacterScale = 1.0f;
            Zoom = 1;

            // Same collision limits as the other two classes with GIRANDO logic.
            this.LimitDown.Add("HITPOINT1");
            this.LimitFront.Add("HITPOINT1");
            this.LimitBack.Add("HITPOINT1");

            this.LimitMap.Add("LINEA2");
            this.LimitMap.Add("LINEA3");
            this.LimitMap.Add("LINEA4");
            this.LimitMap.Add("LINEA5");
            this.LimitMap.Add("LINEA6");
            this.LimitMap.Add("LINEA7");

            Mapa.Zoom = 1;

        }

        private void SecuenciaPlayer_FrameReached(string AnimationName, string FrameReached, int KeyFrameNumber)
        {

            if (AnimationName == "GIRANDO")
            {

            }

            // Frame events drive death: stop and float at the START label, deactivate at key frame
            // 3.
            if (AnimationName == "DIE")
            {

                if (FrameReached == "START")
                {

                    this.Floating = true;

                    DireccionX = 0;
                    DireccionY = 0;

                }

                if (KeyFrameNumber == 3)
                {
                    this.Active = false;
                }

            }

            if (AnimationName == "QUIETO")
            {

            }



        }

        private void SecuenciaPlayer_CurrentSecHasChanged(string AnimationName, string FrameReached, int KeyFrameNumber)
        {
            if (AnimationName == "GIRANDO")
            {
                
            }

            if (AnimationName == "DIE")
            {
            }

            if (AnimationName == "QUIETO")
            {
                
            }



        }

        
       
        public override void GotHit(Character chr, HitPoint hHitYou, HitPoint hGotHit, AttackInfoClass attack, Vector2 direction)
        {
          
        }

        public override void OnHitSomeone(Character chr, HitPoint hYouHit, HitPoint hYours, AttackInfoClass attack)
        {
           
        }
       

        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            EjecuteInEachFrame(this.SecuenciaPlayer.NombreDeSecActual, this.SecuenciaPlayer.CurrentFrameLabel, this.SecuenciaPlayer.CurrentKeyFrameNumber);

        }

        private void EjecuteInEachFrame(string AnimationName, string FrameReached, int KeyFrameNumber)
        {

            // Same per-frame GIRANDO logic as the other two classes; the order of the checks below
            // decides which tile hits kill.
            if (AnimationName == "GIRANDO")
            {

                DireccionX = 6;


                if (this.KeyJumpHold)
                {
                    SetJump(16);
                }


                // A character below the BOTTOM flag's Y starts DIE at once and returns before the
                // tile checks.
                if (Mapa.Flag("BOTTOM").Position.Y < this.Position.Y)
                {
                    this.GotoAnim("DIE", "START");
                    return;
                }



                if(HittingMap)
                {
                    TileGrid.Tile t = TileHit;
                    if (t.Dureza == TileGrid.EnumDureza.SpringUp)
                    {

                        HitSpring();
                        CambiarColor();
                        return;
                    }
                    else if(HittingCeiling)
                    {
                        this.GotoAnim("DIE", "START");


                         return;
                    }
                    else if (HittingWall)
                    {
                        // Only a wall tile ahead, with larger X, kills here; a wall tile behind
                        // goes on to the hardness check.
                        if (t.AbsolutePosition.X > this.Position.X)
                        {
                            this.GotoAnim("DIE", "START");


                            return;
                        }
                    }

                    if (TileHit.Dureza != TileGrid.EnumDureza.Solid)
                    {
                        this.GotoAnim("DIE", "START");
                    }
                    else
                    {
                        CambiarColor();
                    }


                }

            }

            if (AnimationName == "DIE")
            {

            }

            // Reads input only on key frame 1 of QUIETO.
            if (AnimationName == "QUIETO")
            {

                if (KeyFrameNumber==1)
                {
                    if(KeyUp || KeyAttackHold)
                    {
                        SetJump(16);
                    }
                    if (KeyDown)
                    {
                        GotoBeginning();
                        DireccionX = 0;
                        DireccionY = 0;
                    }

                }

            }



        }

        

        /// <summary>
        /// Swaps the hit tile to its second layer when it has one.
        /// </summary>
        private void CambiarColor()
        {

            if (TileHit.SpriteLayer2 != null)
            {
                TileGrid.Tile t = TileHit;
                if (t.SpriteLayer2 != null)
                {
                    t.SelectedLayer = 2;
                }
                t.Update();
            }
        }

        private void GotoBeginning()
        {
        }

        /// <summary>
        /// Launches upward and changes the tile above the spring; the spring needs a grid row above
        /// it.
        /// </summary>
        private void HitSpring()
        {

            TileGrid.Tile t = TileHit;

            t = TileHit.Parent.TileMap[t.Position.X, t.Position.Y - 1];

            t.SelectedLayer = 2;
            t.Update();
            DireccionY = -40;
        }
    }


    /// <summary>
    /// Map that opens its own map file, places one character at start-up and builds characters by
    /// class name.
    /// </summary>
    public class Map : XNAMap
    {

        public Map(Microsoft.Xna.Framework.Game game)
            : base(game, "Imagenes\\")
        {
            // The map is opened before the physics mode is set and before any character is
            // created.
            this.OpenMap("Maps\\.galveviaMap");
            this.ModoDeFisica = XNAMap.ModoDeFisicaEnum.Scum;


            // Goes through the Map's own CrearCharacter, so the name is upper-cased and the
            // character is added with AgregarCharacter before its position is set.
            Character c = CrearCharacter("SOCCER", "SOCCER_1");
            // Fixed start point (131, 4691) in map coordinates, on the Low height level.
            c.PositionX =131.00f;
            c.PositionY = 4691.00f;
            c.HeightPos = MapaFlag.EnumHeightPos.Low;
            
        }

        /// <summary>
        /// Returns null, so this map reports no principal character.
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            
            return null;
        }

      

        #region -------------OVERWRITES-------------

        public override void OnStartMap()
        {

        }


        public override void OnMessage(object sender, string msg, double[] numParams, string[] strParams)
        {
            // The message is trimmed and upper-cased, but nothing is compared with it afterwards.
            msg = msg.Trim().ToUpper();


            

        }

        public override void OnEachFrame(GameTime gameTime)
        {
            

        }

        public override void OnDialogCommand(string dialogFrom, string cmd)
        {
        }

        public override void OnClock(Clock clock)
        {

        }
        #endregion

        #region -------------FLAG OVERWRITES-------------


        public override void FlagCollision(MapaFlag flag, Character Chr)
        {

        }

        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        {

        }

        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        {

        }

        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        {

        }

        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        {

        }
        #endregion

        #region -------------ELEMENT OVERWRITES-------------


        public override void ElementOnTalk(MapElement ele, Character Chr, int time)
        {

        }

        public override void ElementOnAction(MapElement ele, Character Chr, int time)
        {

        }

        public override void ElementOnLook(MapElement ele, Character Chr, int time)
        {

        }



        public override void ElementOnUseItem(MapElement ele, Character Chr, InventoryItem item, int time)
        {

        }
        #endregion

        #region -------------CHARACTER OVERWRITES-------------


        /// <summary>
        /// Names are upper-cased in CrearCharacter, so the literal SOCCER_1 matches the character
        /// created in the constructor.
        /// </summary>
        public override void CharacterOnTalk(Character me, Character Chr, int time)
        {
            try
            {


                if (me.Nombre == "SOCCER_1")
                {


                }
            }
            catch (Exception ex)
            {
                // Any exception in the handler is shown through XnaGeneral.DisplayError instead of
                // propagating.
                XnaGeneral.DisplayError(ex.Message);
            }


        }

        /// <summary>
        /// Same guarded name test as CharacterOnTalk, with an empty branch.
        /// </summary>
        public override void CharacterOnAction(Character me, Character Chr, int time)
        {


            try
            {


                if (me.Nombre == "SOCCER_1")
                {


                }
            }
            catch (Exception ex)
            {
                XnaGeneral.DisplayError(ex.Message);
            }

        }



        /// <summary>
        /// Same pattern for item use: SOCCER_1 is matched by name and errors are displayed.
        /// </summary>
        public override void CharacterOnUseItem(Character me, Character Chr, InventoryItem item, int time)
        {
            try
            {
                if (me.Nombre == "SOCCER_1")
                {


                }
            }
            catch (Exception ex)
            {
                XnaGeneral.DisplayError(ex.Message);
            }


        }

        /// <summary>
        /// Look handler with the same try/catch and name test.
        /// </summary>
        public override void CharacterOnLook(Character me, Character Chr, int time)
        {

            try
            {


                if (me.Nombre == "SOCCER_1")
                {


                }
            }
            catch (Exception ex)
            {
                XnaGeneral.DisplayError(ex.Message);
            }

        }
        #endregion
        /// <summary>
        /// Class and name are trimmed and upper-cased before use. Only "SOCCER" builds a character,
        /// a ChrSOCCER with no parent. Any other class, including the first case label, leaves chr
        /// null, so nothing is registered and null is returned.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character chr = null;

            // Upper-casing here is what lets the handlers above compare with upper-case names.
            Nombre = Nombre.Trim().ToUpper();

            Character present = null;

            switch(Clase.ToUpper().Trim())
            {

                case "$%^#":
                    break;

                case "SOCCER":
                    chr = new XnaAnimationCreator.ChrSOCCER((Game1)this.ThisGame, this, present);
                    chr.Nombre = Nombre;
                    break;
                
            }


            // Only a constructed character is added to the map; the caller must check for null.
            if (chr != null)
            {


                this.AgregarCharacter(chr);
            }
            return chr;

        }

        /// <summary>
        /// Same as the two-argument overload, except the given parentCharacter goes to the
        /// constructor.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre, Character parentCharacter)
        {
            Character chr = null;

            Nombre = Nombre.Trim().ToUpper();

            

            switch(Clase.ToUpper().Trim())
            {

                case "$%^#":
                    break;

                case "SOCCER":
                    chr = new XnaAnimationCreator.ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                
            }


            if (chr != null)
            {


                this.AgregarCharacter(chr);
            }
            return chr;

        }
        /// <summary>
        /// Builds a unique name from the class: upper-cased class, an underscore, then the first
        /// free index from 1. For example, with SOCCER_1 already in Characters, "soccer" becomes
        /// SOCCER_2.
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;

            string Nombre = Clase.Trim().ToUpper() + "_";

            int i = 1;
            while(Characters.ContainsKey(Nombre + i.ToString())) i++;

            Nombre = Nombre + i.ToString();

            Character present = null;

            // As in the other overloads, only "SOCCER" produces a character; the parent is null.
            switch(Clase.ToUpper().Trim())
            {

                case "$%^#":
                    break;

                case "SOCCER":
                    chr = new XnaAnimationCreator.ChrSOCCER((Game1)this.ThisGame, this, present);
                    chr.Nombre = Nombre;
                    break;
                
            }


            if (chr != null)
            {


                this.AgregarCharacter(chr);
            }
            return chr;

        }

        /// <summary>
        /// Auto-naming like the one-argument overload, and also passes parentCharacter to the
        /// constructor.
        /// </summary>
        public override Character CrearCharacter(string Clase, Character parentCharacter)
        {
            Character chr = null;

            string Nombre = Clase.Trim().ToUpper() + "_";

            int i = 1;
            while (Characters.ContainsKey(Nombre + i.ToString())) i++;

            Nombre = Nombre + i.ToString();

            

            switch(Clase.ToUpper().Trim())
            {

                case "$%^#":
                    break;

                case "SOCCER":
                    chr = new XnaAnimationCreator.ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                
            }

            if (chr != null)
            {
                // The parent is set again after construction, so ParentCharacter holds this value
                // whatever the constructor did with it.
                chr.ParentCharacter = parentCharacter;

                this.AgregarCharacter(chr);
            }
            return chr;

        }
    }
}
