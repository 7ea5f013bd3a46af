using System.Globalization;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Clase que permite saber la configuracion regional.
    /// </summary>
    public class Culture
    {
        /// <summary>
        /// A new es-AR culture is built on every access, so numbers formatted with it use a comma
        /// as the decimal separator.
        /// </summary>
        public static CultureInfo Get
        {
            get
            {
                return new CultureInfo("es-AR");
            }
        }
    }
}
