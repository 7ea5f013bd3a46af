/*
 * Declares PressedKeys, whose default is None, and MenuState, which has the members Normal and
 * FeatureLocked.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace XnaAnimationCreator
{
   public enum PressedKeys{None, Upper, Lower, Attack, Secondary, SecUp, SecDown};

   public enum MenuState { Normal, FeatureLocked };
}
