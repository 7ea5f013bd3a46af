using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    public class TextToDrawCollection
    {        
        List<TextToDraw> _texts = new List<TextToDraw>();

        public void Add(TextToDraw text)
        {
            //Buscar la colleccion a ver si existe el nombre y sino lo agregamos
            for (int i = 0; i < _texts.Count; i++)
            {
                // Replaces by exact name, with case counting, so the old text is dropped without
                // its handler being raised. Remove and Exist ignore case.
                if (_texts[i].Name == text.Name) //Si existe lo reemplazamos
                {
                    _texts[i] = text;
                    return;
                }
            }

            _texts.Add(text);
        }

        public void Remove(string name)
        {
            for (int i = 0; i < _texts.Count; i++)
            {
                if (string.Compare(_texts[i].Name, name, true) == 0)
                {
                    //Lo encontramos la borramos
                    TextToDraw ttd = _texts[i];
                    // Removed before the handler runs, so a handler that adds a text of the same
                    // name is not affected.
                    _texts.RemoveAt(i);
                    ttd.CallTimeExpired();
                    return;
                }
            }
        }

        public bool Exist(string name)
        {
            foreach (TextToDraw text in _texts)
            {
                if (string.Compare(text.Name, name, true) == 0)
                    return true;
            }

            return false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            //Recorremos al reves (para poder borrar lo que ya expiró
            for (int i = _texts.Count - 1; i >= 0; i--)
            {
                if (_texts[i].TimeExpired)
                {
                    //No lo dibujamos y lo borramos de la lista
                    TextToDraw ttd = _texts[i];
                    _texts.RemoveAt(i);
                    ttd.CallTimeExpired();
                }
                else
                {
                    _texts[i].Draw(spriteBatch);
                }
            }
        }

    }
}
