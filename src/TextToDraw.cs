/*
 * Represents text shown on screen for a limited time, measured from the game time at construction.
 * Each Draw call writes one row per string while time remains. Once the time has passed, Draw
 * calls the expiry callback instead, every time it is invoked. A collection that holds these texts
 * removes an expired one and calls CallTimeExpired.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace XnaAnimationCreator
{
    /// <summary>
    /// Representa un texto a ser dibujado, el juego lo controla y lo borra después de cierto tiempo.
    /// </summary>
    public class TextToDraw
    {
        /// <summary>
        /// Delegado que avisa cuando un texto acaba de dibujarse (en pocas palabras, acaba su time exxpired
        /// </summary>
        /// <param name="name"></param>
        public delegate void DeletingDelegate(string name);
        /// <summary>
        /// Holds the expiry callbacks. Subscribing and unsubscribing are synchronized on this
        /// instance.
        /// </summary>
        DeletingDelegate _onTimeExpired;

        public Vector2 Position { get; set; }
        public Color Color { get; set; }
        public string FontName { get;set; }

        /// <summary>
        /// A value of -1 means the text never expires; any other value is a lifetime in seconds.
        /// </summary>
        public double TotalSeconds { get; set; }
        

        TimeSpan _startTime;
        public event DeletingDelegate OnTimeExpired {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _onTimeExpired += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _onTimeExpired -= value; }        
        }

        string _name="";
        public string Name { get { return _name; } set { _name = value; } }

        public List<string> Text { get; set; }

        /// <summary>
        /// SepInRows
        /// </summary>
        public int SepInRows { get; set; }

        /// <summary>
        /// Es verdadero se debe borrar este texto
        /// </summary>
        public bool TimeExpired
        {
            // Compares the elapsed time with TotalSeconds. For example, a text created at 5 s with
            // a TotalSeconds of 10 expires once the game time passes 15 s.
            get
            {
                if (TotalSeconds == -1.0) //Se ejecuta para siempre
                    return false;

                if ((XnaGeneral.GameTime.TotalGameTime - _startTime).TotalSeconds > TotalSeconds)
                    return true;

                return false;
            }
        }

        public TextToDraw(string name, string text)
        {
            Position = new Vector2(10,10);
            FontName = "Arial";
            Color = Color.White;
            TotalSeconds = 10;

            // The start time is read from XnaGeneral.GameTime here, so that value must be set
            // before any text is created.
            _startTime = XnaGeneral.GameTime.TotalGameTime;
            Name = name;
            Text = new List<string>();
            Text.Add(text);
            SepInRows=30;
        }

        public TextToDraw(string name, string text, Vector2 position, double totalSeconds, Color color)
        {
            Name = name;
            Position = position;
            Text = new List<string>();
            Text.Add(text);
            Color = color;
            TotalSeconds = totalSeconds;
            Name = name;
            FontName = "ARIAL";
            _startTime = XnaGeneral.GameTime.TotalGameTime;
            SepInRows = 30;
        }

        public TextToDraw(string name, List<string> text, Vector2 position, double totalSeconds, Color color)
        {
            Name = name;
            Position = position;
            // Stores the caller's list itself, so later changes to that list show up in what is
            // drawn.
            Text = text;
            Color = color;
            TotalSeconds = totalSeconds;
            Name = name;
            FontName = "ARIAL";
            _startTime = XnaGeneral.GameTime.TotalGameTime;
            SepInRows=30;
        }

        public TextToDraw(string name, List<string> text, Vector2 position, double totalSeconds, Color color, DeletingDelegate onTimeExpired)
        {
            Name = name;
            Position = position;
            Text = text;
            Color = color;
            TotalSeconds = totalSeconds;
            Name = name;
            FontName = "ARIAL";
            _onTimeExpired = onTimeExpired;
            _startTime = XnaGeneral.GameTime.TotalGameTime;
            SepInRows=30;
        }

        public void CallTimeExpired()
        {
            if (_onTimeExpired != null)
                _onTimeExpired(_name);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!TimeExpired)
            {
                for (int i = 0; i < Text.Count; i++)
                {
                    // The font is looked up by name in XnaGeneral.Fonts, so FontName must be a key
                    // there. Row i is drawn SepInRows pixels below the previous one; with a Y of
                    // 10 the rows land at 10, 40, 70 and so on.
                    spriteBatch.DrawString(XnaGeneral.Fonts[FontName], Text[i], new Vector2(Position.X, Position.Y + SepInRows * i), Color);
                }
            }
            else
            {
                // Fires the callback on each Draw after expiry for as long as the text is still
                // drawn.
                if (_onTimeExpired != null)
                    _onTimeExpired(_name);
            }
        }
    }
}
