/*
 * Holds an ordered list of sprites as keyframes, each lasting HowManyFramesToTheNext frames, and
 * steps through them with a fractional frame counter. TotalFrames is the sum of those durations.
 * CountTotalFrames recalculates it after each list change, clamps the counter and refreshes
 * MaxRectangle and each sprite's centring offset. The Goto methods move the counter, and Loop
 * decides whether it wraps or holds. GetCurrentFrameSprite maps the counter back to the keyframe
 * whose span contains it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    public class SpriteAnim
    {
       
        public Boolean Loop { get; set; }

        private double m_currentFrame = 0;
        public double CurrentFrame
        {
            get { return m_currentFrame; }
            set
            {
                m_currentFrame = value;
                // Only the upper bound is clamped here: with 10 total frames, setting 12 stores 9,
                // while a negative value is kept.
                if (m_currentFrame > m_TotalFrames-1) m_currentFrame = m_TotalFrames-1;
            }
        }
        /// <summary>
        /// Sum of all keyframe durations, refreshed by CountTotalFrames; 0 for an empty list.
        /// </summary>
        private double m_TotalFrames=0;

        public String Categoria { get; set; }

        private String m_nombredeAnimacion="";
        public String NombreDeAnimacion { get { return m_nombredeAnimacion; } set { m_nombredeAnimacion = value; } }

        private List<SpriteClass> m_ListaDeSprites = new List<SpriteClass>();

        public SpriteAnim()
        {
            NombreDeAnimacion = "";
            Categoria = "";
            Loop = true;
            m_ListaDeSprites = new List<SpriteClass>();
            MaxRectangle = new Rectangle(0, 0, 0, 0);
        }

        public double TotalFrames
        {
            get { return m_TotalFrames; }
        }

        public int TotalKeyFrames
        {
            get { return m_ListaDeSprites.Count;}
        }

        public SpriteClass GetCurrentFrameSprite()
        {
            return GetFrameNumberSprite(m_currentFrame);
        }

        public Boolean Centered { get; set; }

        public Rectangle MaxRectangle { get; set; }

        public Point OffsetCenter
        {
            get
            {
                // Integer halves of MaxRectangle: a 33x20 rectangle gives (16, 10).
                return new Point(MaxRectangle.Width/2, MaxRectangle.Height/2);
            }
        }

        public void GotoNext()
        {
            m_currentFrame++;
            // Past the end, a looping or empty animation returns to 0 and a non-looping one holds
            // the last frame: with 6 total frames, stepping from 5 gives 0 or 5.
            if (m_currentFrame>m_TotalFrames-1)
            {
                if (!Loop && m_TotalFrames > 0)
                {
                    m_currentFrame = m_TotalFrames - 1;
                }
                else
                {
                    m_currentFrame = 0;
                }
            }
        }

        /// <summary>
        /// Returns false only on the step that runs past the end: with 5 total frames and speed
        /// 0.5, going from 4.0 to 4.5 wraps or clamps and reports false.
        /// </summary>
        public Boolean GotoNext(Double speed)
        {
            m_currentFrame += speed;
            Boolean retorno = true;
            if (m_currentFrame > m_TotalFrames - 1)
            {
                if (!Loop && m_TotalFrames > 0)
                {
                    m_currentFrame = m_TotalFrames - 1;
                }
                else
                {
                    m_currentFrame = 0;
                }
                retorno = false;
            }
            return retorno;
        }

        public void GotoFirst()
        {
            m_currentFrame = 0;
        }

        public void GotoLast()
        {
            if (m_TotalFrames > 0) m_currentFrame = m_TotalFrames - 1;
            else m_currentFrame = 0;
        }

        public void GotoPrev()
        {
            m_currentFrame--;
            if (m_currentFrame < 0)
            {
                // Stepping back past 0 wraps to the last frame only when looping and not empty;
                // otherwise the counter stays at 0.
                if(Loop && m_TotalFrames > 0)
                {
                    m_currentFrame = m_TotalFrames - 1;
                }
                else
                {
                    m_currentFrame = 0;
                }
            }
        }




        public void GotoFrameNumber(double frame)
        {
            // With an empty list the upper clamp gives -1 and the lower clamp then sets 0.
            if (frame > m_TotalFrames-1) frame = m_TotalFrames-1;
            if (frame < 0) frame = 0;
            m_currentFrame = frame;
        }

        /// <summary>
        /// Walks the keyframes, adding up durations until one keyframe's span holds the frame: with
        /// durations 2, 3 and 1, frame 4.5 falls in [2, 5) and gives the second keyframe.
        /// </summary>
        private SpriteClass GetFrameNumberSprite(double frameNumber)
        {
            if (m_ListaDeSprites.Count == 0) return null;
            if (frameNumber > m_TotalFrames-1) frameNumber = m_TotalFrames-1;
            if (frameNumber < 0) frameNumber = 0;

            double framesPrevios = 0;
            Int32 recorreFotogramas = 0;
            

            for (recorreFotogramas = 0; recorreFotogramas < m_ListaDeSprites.Count; recorreFotogramas++ )
            {
                if (frameNumber >= framesPrevios && frameNumber < m_ListaDeSprites[recorreFotogramas].HowManyFramesToTheNext + framesPrevios)
                {
                    break;
                }
                else framesPrevios += m_ListaDeSprites[recorreFotogramas].HowManyFramesToTheNext;
            }
            return m_ListaDeSprites[recorreFotogramas];
        }

        public SpriteClass GetKeyFrameNumber( int keyNumber)
        {
            if (m_ListaDeSprites.Count == 0) return null;
            // Indexes past the end are clamped to the last keyframe, negative ones to the first.
            if (keyNumber >= m_ListaDeSprites.Count - 1) keyNumber = m_ListaDeSprites.Count - 1;
            if (keyNumber < 0) keyNumber = 0;

            // Unlike GetCurrentFrameSprite, which hands back the stored keyframe, this returns the
            // result of GetCopy.
            return m_ListaDeSprites[keyNumber].GetCopy();
        }

        public void AddSpriteToEnd(SpriteClass sprite)
        {
            m_ListaDeSprites.Add(sprite);
            m_TotalFrames = 0;
            CountTotalFrames();
        }

        public void InsertKeyFrameAt(SpriteClass sprite, int position)
        {
            // A position equal to Count appends; out-of-range values are clamped rather than
            // rejected.
            if (position > m_ListaDeSprites.Count) position = m_ListaDeSprites.Count;
            if (position < 0) position = 0;
            m_ListaDeSprites.Insert(position, sprite);
            CountTotalFrames();
        }

        public void ReplaceSprite(SpriteClass sprite, int position)
        {
            // Clamped to the last keyframe, as the indexer only accepts 0..Count-1.
            if (position > m_ListaDeSprites.Count - 1) position = m_ListaDeSprites.Count - 1;
            if (position < 0) position = 0;
            m_ListaDeSprites[position] = sprite;
            CountTotalFrames();
        }
       
        public void RemoveSpriteAt(int position)
        {
            // No clamping here: an index outside 0..Count-1 makes RemoveAt throw.
            m_ListaDeSprites.RemoveAt(position);
            CountTotalFrames();
        }

        public void Clear()
        {
            m_ListaDeSprites.Clear();
            CountTotalFrames();
        }

        public List<SpriteClass> GetCopyOfSpriteList()
        {
            // A new list, so adding or removing items in it leaves the animation's own list as it
            // was.
            List<SpriteClass> lista = new List<SpriteClass>();
            foreach (var item in m_ListaDeSprites)
            {
                lista.Add(item.GetCopy());
            }
            return lista;
        }

        public void SetSpriteList(List<SpriteClass> lista)
        {
            // The caller's list is stored itself; items the caller adds to it later are not
            // counted until another method recalculates the totals.
            m_ListaDeSprites = lista;
            CountTotalFrames();
        }

        private void CountTotalFrames()
        {
            m_TotalFrames = 0;
            foreach( var item in m_ListaDeSprites)
            {
                m_TotalFrames += item.HowManyFramesToTheNext;
            }

            // Clamping runs top then bottom, so an emptied animation ends at frame 0 rather than
            // -1.
            if (m_currentFrame > m_TotalFrames - 1) m_currentFrame = m_TotalFrames - 1;
            if (m_currentFrame < 0) m_currentFrame=0;
            CalculateMaxRectangle();
        }

        private void CalculateMaxRectangle()
        {
            if (m_ListaDeSprites.Count == 0)
            {
                MaxRectangle = new Rectangle(0, 0, 0, 0);
                return;
            }

            // Width and height are maximised separately and may come from different sprites:
            // scaled sizes 40x10 and 20x30 give a 40x30 rectangle.
            var orderedByHeight = from s in m_ListaDeSprites orderby s.SourceRect.Height*s.ScaleY descending select s;
            var orderedByWidth = from s in m_ListaDeSprites orderby s.SourceRect.Width*s.ScaleX descending select s;
            SpriteClass maxHArea=null, maxWArea=null;

            foreach( var item in orderedByHeight)
            {
                maxHArea = item; break;
            }
            foreach (var item in orderedByWidth)
            {
                maxWArea = item; 
                break;
            }

            MaxRectangle = new Rectangle(0, 0, (int)(maxWArea.SourceRect.Width * maxWArea.ScaleX), (int)(maxHArea.SourceRect.Height*maxHArea.ScaleY));

            foreach( var item in m_ListaDeSprites)
            {
                // Each sprite's offset centres it in that rectangle: a 20x30 sprite in 40x30 gets
                // (10, 0).
                item.OffsetPosition = new Point(
                    (int)(MaxRectangle.Width / 2 - item.SourceRect.Width * item.ScaleX / 2),
                    (int)(MaxRectangle.Height / 2 - item.SourceRect.Height * item.ScaleY/ 2));
            }
        }
    }
}
