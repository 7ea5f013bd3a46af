/*
 * Holds the settings of one map layer: its name, draw order, speed, whether zoom follows speed,
 * and the CapaVisible and CapaTenue flags. The parameterless constructor leaves both flags false,
 * while the four-argument one sets CapaVisible true and CapaTenue false.
 */
namespace XnaAnimationCreator
{
    public class MapCapa
    {
        string m_NombreCapa;

        public string NombreCapa
        {
            get { return m_NombreCapa; }
            set { m_NombreCapa = value; }
        }

        public double ZOrder { get; set; }
        public double Speed { get; set; }
        public bool ZoomBySpeed { get; set; }
        public bool CapaVisible { get; set; }
        public bool CapaTenue { get; set; }

        public MapCapa()
        {
            m_NombreCapa = "";
            Speed = 1;
            ZoomBySpeed = true;
            ZOrder = 0.5d;
        }

        public MapCapa(string capa, double speed, bool zoomBySpeed, double zOrder)
        {
            NombreCapa = capa;
            Speed = speed;
            ZoomBySpeed = zoomBySpeed;
            ZOrder = zOrder;

            CapaVisible = true;
            CapaTenue = false;
        }
    }
}
