/*
 * Polls the four gamepads on each call to Update and turns each into a PadInfo of press flags,
 * true only on the call where a button changes to pressed, and held flags, true while it is down.
 * Press detection compares against the state kept from the previous call, so Update should run
 * once per frame. Two virtual players are then bound to the first pads that press A, X or Y; once
 * bound, each mirrors its pad's PadInfo on every later update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input; // Para el XboxController
using Microsoft.Xna.Framework.Graphics;



namespace XnaAnimationCreator
{
    //*********************************
    //EN ESTA ESTRUCTURA VOY POSTEANDO EL VALOR DE LOS BOTONES DE CADA PLAYER
    //X,Y,A,B --BOTONES
    //********************************

    public static class XNAInput
    {

       

        /// <summary>
        /// Pad states from the previous Update; they start as default states with every button
        /// released, so a button already down on the first call reports a press.
        /// </summary>
        private static GamePadState _lastP1;
        private static GamePadState _lastP2;
        private static GamePadState _lastP3;
        private static GamePadState _lastP4;

        /// <summary>
        /// Plain names are press flags set only on the update where the button goes down; names
        /// ending in H are held flags.
        /// </summary>
        public struct PadInfo
        {
            public bool X, Y, A, B, LS, RS, Start, Back, StartH, BackH, XH, YH, AH, BH, LSH, RSH;
            public bool Up, Down, Left, Right, UpH, DownH, LeftH, RightH;
           
        }

        /// <summary>
        /// Per-pad results of the last Update, one per controller index.
        /// </summary>
        public static PadInfo P1, P2, P3, P4;
        /// <summary>
        /// Copies of the PadInfo of the pads bound to the two virtual players; every flag is false
        /// while a slot is unbound.
        /// </summary>
        public static PadInfo VP1, VP2;

        /// <summary>
        /// Binding flags for the virtual players; PIndexOfVP1 and PIndexOfVP2 mean something only
        /// once the matching flag is true.
        /// </summary>
        public static bool VP1Assigned = false;
        public static bool VP2Assigned = false;
        public static PlayerIndex PIndexOfVP1 = PlayerIndex.One;
        public static PlayerIndex PIndexOfVP2 = PlayerIndex.Two;

        public static KeyboardState _lastks;
        /// <summary>
        /// Returns a copy of the pad's last results; an index outside One to Four gives all flags
        /// false.
        /// </summary>
        public static PadInfo GetPadInfoOfPlayer(PlayerIndex PInd)
        {
            switch(PInd)
            {
                case PlayerIndex.One:
                    return P1;
                case PlayerIndex.Two:
                    return P2;
                case PlayerIndex.Three:
                    return P3;
                case PlayerIndex.Four:
                    return P4;
            }
            return new PadInfo();
        }

        /// <summary>
        /// Sets every flag to false except StartH and BackH, which FillP recomputes on every call
        /// anyway.
        /// </summary>
        private static void ClearPadInfo(ref PadInfo pad)
        {
            pad.X = false;
            pad.Y = false;
            pad.A = false;
            pad.B = false;
            pad.LS = false;
            pad.RS = false;
            pad.Start = false;
            pad.Back = false;
            pad.Up = false;
            pad.Down = false;
            pad.Left = false;
            pad.Right = false;
            pad.UpH = false;
            pad.DownH = false;
            pad.LeftH = false;
            pad.RightH = false;
            pad.RSH = false;
            pad.XH = false;
            pad.YH = false;
            pad.BH = false;
            pad.AH = false;
            pad.LSH = false;
        }

        public static void Update()
        {
            // Clearing first matters because FillP leaves a press flag untouched when the button
            // did not change, which would otherwise carry last frame's true forward.
            ClearPadInfo(ref P1);
            ClearPadInfo(ref P2);
            ClearPadInfo(ref P3);
            ClearPadInfo(ref P4);
            FillP(PlayerIndex.One, ref _lastP1, ref P1);
            FillP(PlayerIndex.Two, ref _lastP2, ref P2);
            FillP(PlayerIndex.Three, ref _lastP3, ref P3);
            FillP(PlayerIndex.Four, ref _lastP4, ref P4);

            // Once claimed, a virtual slot keeps following its pad; nothing in this class clears
            // VP1Assigned or VP2Assigned.
            if(VP1Assigned)
            {
                VP1 = GetPadInfoOfPlayer(PIndexOfVP1);
            }
            else
            {
                ClearPadInfo(ref VP1);
                // Any pad not bound to VP2 can claim VP1 by pressing A, X or Y. The loop does not
                // stop at the first match, so when several pads press on the same update the
                // highest-numbered one wins.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (!VP2Assigned || i != PIndexOfVP2)
                    {
                        PadInfo tpad = GetPadInfoOfPlayer(i);
                        if (tpad.A || tpad.X || tpad.Y)
                        {
                            PIndexOfVP1 = i;
                            VP1 = tpad;
                            VP1Assigned = true;
                        }
                    }
                }
            }

            if (VP2Assigned)
            {
                VP2 = GetPadInfoOfPlayer(PIndexOfVP2);
            }
            else
            {
                // VP1 may have been bound earlier in this same update, and its pad is then
                // skipped. For example if pads One and Three press A together while both slots are
                // free, VP1 takes Three and VP2 takes One.
                ClearPadInfo(ref VP2);
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (!VP1Assigned || i != PIndexOfVP1)
                    {
                        PadInfo tpad = GetPadInfoOfPlayer(i);
                        if (tpad.A || tpad.X || tpad.Y)
                        {
                            PIndexOfVP2 = i;
                            VP2Assigned = true;
                            VP2 = tpad;
                        }
                    }
                }
            }
        }

        private static void FillP(PlayerIndex index, ref GamePadState lastState, ref PadInfo pinfo)
        {
            // Reads the pad's current state from XNA's GamePad.
            GamePadState state = GamePad.GetState(index);
            // A press flag is written only when the button's state differs from the last update:
            // true on the change to pressed, false on the change to released.
            if (state.Buttons.A != lastState.Buttons.A)
            {
                if (state.Buttons.A == ButtonState.Pressed)
                    pinfo.A = true;
                else
                    pinfo.A = false;
            }
            if (state.Buttons.B != lastState.Buttons.B)
            {
                if (state.Buttons.B == ButtonState.Pressed)
                    pinfo.B = true;
                else
                    pinfo.B = false;
            }
            if (state.Buttons.X != lastState.Buttons.X)
            {
                if (state.Buttons.X == ButtonState.Pressed)
                    pinfo.X = true;
                else
                    pinfo.X = false;
            }
            if (state.Buttons.Y != lastState.Buttons.Y)
            {
                if (state.Buttons.Y == ButtonState.Pressed)
                    pinfo.Y = true;
                else
                    pinfo.Y = false;
            }
            if (state.Buttons.LeftShoulder != lastState.Buttons.LeftShoulder)
            {
                if (state.Buttons.LeftShoulder == ButtonState.Pressed)
                    pinfo.LS = true;
                else
                    pinfo.LS = false;
            }
            if (state.Buttons.RightShoulder != lastState.Buttons.RightShoulder)
            {
                if (state.Buttons.RightShoulder == ButtonState.Pressed)
                    pinfo.RS = true;
                else
                    pinfo.RS = false;
            }
            if (state.Buttons.Start != lastState.Buttons.Start)
            {
                if (state.Buttons.Start == ButtonState.Pressed)
                    pinfo.Start = true;
                else
                    pinfo.Start = false;
            }
            if (state.Buttons.Back != lastState.Buttons.Back)
            {
                if (state.Buttons.Back == ButtonState.Pressed)
                    pinfo.Back = true;
                else
                    pinfo.Back = false;
            }
            if (state.DPad.Up != lastState.DPad.Up)
            {
                if (state.DPad.Up == ButtonState.Pressed)
                    pinfo.Up = true;
                else
                    pinfo.Up = false;
            }
            if (state.DPad.Down != lastState.DPad.Down)
            {
                if (state.DPad.Down == ButtonState.Pressed)
                    pinfo.Down = true;
                else
                    pinfo.Down = false;
            }
            if (state.DPad.Left != lastState.DPad.Left)
            {
                if (state.DPad.Left == ButtonState.Pressed)
                    pinfo.Left = true;
                else
                    pinfo.Left = false;
            }
            if (state.DPad.Right != lastState.DPad.Right)
            {
                if (state.DPad.Right == ButtonState.Pressed)
                    pinfo.Right = true;
                else
                    pinfo.Right = false;
            }

           
            // Held flags follow the current state directly on every call.
            pinfo.AH = state.Buttons.A == ButtonState.Pressed ? true : false;
            pinfo.BH = state.Buttons.B == ButtonState.Pressed ? true : false;
            pinfo.XH = state.Buttons.X == ButtonState.Pressed ? true : false;
            pinfo.YH = state.Buttons.Y == ButtonState.Pressed ? true : false;
            pinfo.UpH = state.DPad.Up == ButtonState.Pressed ? true : false;
            pinfo.DownH = state.DPad.Down == ButtonState.Pressed ? true : false;
            pinfo.LeftH = state.DPad.Left == ButtonState.Pressed ? true : false;
            pinfo.RightH = state.DPad.Right == ButtonState.Pressed ? true : false;
            pinfo.LSH = state.Buttons.LeftShoulder == ButtonState.Pressed ? true : false;
            pinfo.RSH = state.Buttons.RightShoulder == ButtonState.Pressed ? true : false;
            pinfo.StartH = state.Buttons.Start == ButtonState.Pressed ? true : false;
            pinfo.BackH = state.Buttons.Back == ButtonState.Pressed ? true : false;
         
            // Kept for the next update's change check; this must stay after all the comparisons
            // above.
            lastState = state;

        }

        
    }
}
