/*
 * Plays one animation sequence by keeping a current frame number from 0 to TotalFrames inclusive
 * and moving it forward, back, to a number or to a label. GoToNextFrame wraps to 0 or stops at the
 * last frame depending on Loop, and can follow a keyframe's goto label a limited number of times,
 * counting jumps per keyframe in a dictionary cleared on wrap and on ReStart. GetCurrentFrame
 * passes the reference point, angle and flip fields by reference, so values GetFrame writes
 * persist and show through the read-only properties.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace XnaAnimationCreator
{
    public class SecuenciaPlayer
    {
        SecuenciaDeAnimacion m_Secuencia;
        public SecuenciaDeAnimacion Secuencia { get { return m_Secuencia; } }
        int m_CurrentFrame;
        public int CurrentFrameNumber { get { return m_CurrentFrame; } }
        public string CurrentFrameLabel { get { return ""; } }

        Point m_RefPoint = new Point( 0, 0 );
        double m_refAngle;
        bool m_InvertirH;

        public Point ReferencePoint { get { return m_RefPoint; } }
        public double ReferenceAngle { get { return m_refAngle; } }
        public bool InvertirHorizontal { get { return m_InvertirH; } }

        public bool Loop { get; set; }

        /// <summary>
        /// Jumps made so far per keyframe number, for gotos with a positive count.
        /// </summary>
        Dictionary<int, int> m_VecesDeEjecucionDeCuadro = new Dictionary<int, int>();

        public SecuenciaPlayer(SecuenciaDeAnimacion secuencia)
        {
            m_Secuencia = secuencia;
        }


        public KeyFrameClass GetCurrentFrame()
        {
            return m_Secuencia.GetFrame( m_CurrentFrame, ref m_RefPoint, ref m_refAngle, out m_InvertirH );
        }

        public void GoToNextFrame( bool ejecutarGotos )
        {
            m_CurrentFrame++;
            // Uses >, so TotalFrames is itself a frame: with TotalFrames 10, advancing from 10
            // gives 11, which wraps to 0 when looping or stays at 10.
            if ( m_CurrentFrame > m_Secuencia.TotalFrames )
            {
                if ( Loop )
                {
                    m_CurrentFrame = 0;
                    m_VecesDeEjecucionDeCuadro.Clear();
                }
                else
                {
                    m_CurrentFrame = m_Secuencia.TotalFrames;
                }
            }

            int numeroDeEsteCuadroClave;
            var kf = m_Secuencia.GetKeyFrameOfFrameNumber( m_CurrentFrame, out numeroDeEsteCuadroClave );

            m_InvertirH = kf.InvertidoHorizontal;

            if ( !ejecutarGotos ) return;


            // si el cuadro tiene un gotolabel con veces, entonces va al frame
            int frameNumberToGo = 0;
            // A negative count jumps every time; a positive count N jumps N times per keyframe:
            // with N = 2 the first arrival records 1 and jumps, the second raises it to 2 and
            // jumps, the third finds 2 < 2 false and plays on. A label not found skips the jump,
            // but the count still rises.
            if ( kf.GotoKeyFrameLabel.Length > 0 && kf.GotoKeyframeVeces != 0 )
            {
                if ( kf.GotoKeyframeVeces < 0 )
                {
                    frameNumberToGo = m_Secuencia.GetFrameNumberOfLabel( kf.GotoKeyFrameLabel );
                    if ( frameNumberToGo >= 0 ) { m_CurrentFrame = frameNumberToGo; return; }
                }
                else if ( m_VecesDeEjecucionDeCuadro.Keys.Contains( numeroDeEsteCuadroClave ) )
                {
                    if ( m_VecesDeEjecucionDeCuadro[ numeroDeEsteCuadroClave ] < kf.GotoKeyframeVeces )
                    {
                        frameNumberToGo = m_Secuencia.GetFrameNumberOfLabel( kf.GotoKeyFrameLabel );
                        m_VecesDeEjecucionDeCuadro[ numeroDeEsteCuadroClave ]++;
                        if ( frameNumberToGo >= 0 ) { m_CurrentFrame = frameNumberToGo; return; }
                    }
                }
                else
                {
                    m_VecesDeEjecucionDeCuadro.Add( numeroDeEsteCuadroClave, 1 );

                    frameNumberToGo = m_Secuencia.GetFrameNumberOfLabel( kf.GotoKeyFrameLabel );
                    if ( frameNumberToGo >= 0 ) m_CurrentFrame = frameNumberToGo;
                }
            }
        }

        public void GoToBeforeFrame()
        {
            m_CurrentFrame--;
            // Going back neither follows gotos nor resets the jump counts.
            if ( m_CurrentFrame < 0 )
            {
                if ( Loop )
                {
                    m_CurrentFrame = m_Secuencia.TotalFrames;
                }
                else
                {
                    m_CurrentFrame = 0;
                }
            }
        }

        public void GoToFrameNumber( int num )
        {
            m_CurrentFrame = num;
            if ( m_CurrentFrame > m_Secuencia.TotalFrames )
            {
                m_CurrentFrame = m_Secuencia.TotalFrames;
            }
            if ( m_CurrentFrame < 0 )
            {
                m_CurrentFrame = 0;
            }
        }

        public void GoToKeyFrameLabel( string label )
        {
            var num = m_Secuencia.GetFrameNumberOfLabel( label );

            if ( num > -1 ) m_CurrentFrame = num;
        }

        public void ReStart()
        {
            m_CurrentFrame = 0;
            // Reference point, angle and flip are kept.
            m_VecesDeEjecucionDeCuadro.Clear();
        }
    }
}
