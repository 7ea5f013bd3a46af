/*
 * Holds override values for a named line of a sprite: nullable CurrentFrame, Opacity and
 * PlusAngle, where null means no value is set. Implements IGalveviaObject with a read-only Name
 * that only the constructor sets; its read and write methods do nothing, and FileTag is empty.
 */
using System.Security.Cryptography;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;

namespace XnaAnimationCreator
{
    public partial class LineException : IGalveviaObject
    {
        public string NombreSprite;
        public double? CurrentFrame = null;
        public double? Opacity = null;
        public double? PlusAngle = null;

        /// <summary>
        /// Stays empty when the parameterless constructor is used.
        /// </summary>
        private string _name = "";
        #region IGalveviaObject Members

        public LineException()
        {
        }

        public LineException(string nombreDeLinea)
        {
            _name = nombreDeLinea;
        }

        public string Name
        {
            get { return _name; }
        }
        public bool ShouldBeDeleted { get; set; }
        public void WriteInfoInFile(System.IO.TextWriter w) { }
        public void ReadInfoFromFile(System.IO.TextReader r) { }
        public string FileTag { get { return ""; } }

        #endregion
    }
    //class LineException
}
