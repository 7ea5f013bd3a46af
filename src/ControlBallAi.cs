/*
 * Copies one controller's inputs into a Character's key flags each frame, then runs the base AI
 * update. The control number picks the source: 1 reads XNAInput.VP1 and any other value reads VP2.
 * Jump hold and attack each OR two inputs together.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;


namespace XnaAnimationCreator {
    public class ControlBallAi : CAI {

        int _control = 1;

        public ControlBallAi(Character chr, int control)
            : base(chr) {
            _control = control;
        }

        public override void Update(GameTime gameTime) {
            if (_control == 1) {
                Character.KeyJumpHold = XNAInput.VP1.XH || XNAInput.VP1.AH;
                Character.KeyAttack = XNAInput.VP1.B || XNAInput.VP1.Y;
                Character.KeyButton1 = XNAInput.VP1.LS;
                Character.KeyButton2 = XNAInput.VP1.RS;
            } else {
                Character.KeyJumpHold = XNAInput.VP2.XH || XNAInput.VP2.AH;
                Character.KeyAttack = XNAInput.VP2.B || XNAInput.VP2.Y;
                Character.KeyButton1 = XNAInput.VP2.LS;
                Character.KeyButton2 = XNAInput.VP2.RS;
            }

            base.Update(gameTime);
        }
    }
}
