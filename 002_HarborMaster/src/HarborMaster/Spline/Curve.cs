/*
 * Builds a curve from a list of 2D points and evaluates it one axis at a time. The first and last
 * points act as endpoints, and the points between them are copied into separate x and y lists that
 * serve as control values. Sample passes each axis separately to MathUtils.GetBezier with the same
 * t.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HarborMaster.Spline {
    //-----------------------------------------------------------------------------------------------
    /// <summary>
    /// TEMP class to test snake-curve movement setup.
    /// Based on a tut found here:
    /// http://answers.unity3d.com/questions/7651/how-do-spline-curves-work.html
    /// </summary>
    public class Curve
    {
        List<Vector2> m_aNodes = new List<Vector2>();
        List<float> m_aNodesX = new List<float>();
        List<float> m_aNodesY = new List<float>();
        
        //-----------------------------------------------------------------------------------------------
        public Curve( List<Vector2> aNodes ) {
            // With exactly two points the inner lists stay empty, so sampling gets the endpoints
            // only.
            CDralaviaDebug.Assert( aNodes.Count > 1 );

            for ( int i = 0; i < aNodes.Count; i++ ) {
                m_aNodes.Add( aNodes[i] );
                // Example: for points A, B, C, D, m_aNodesX holds B.x and C.x while m_aNodes keeps
                // all four.
                if ( i > 0 && i < aNodes.Count - 1 ) {
                    m_aNodesX.Add( aNodes[i].x );
                    m_aNodesY.Add( aNodes[i].y );
                }
            }
        }

        //-----------------------------------------------------------------------------------------------
        public List<Vector2> nodes
        {
            get { return m_aNodes; }
        }

        //-----------------------------------------------------------------------------------------------
        public Vector2 Sample(float t) {
            Vector2 res = new Vector2();
            res.x = MathUtils.GetBezier( m_aNodes[0].x, m_aNodes[m_aNodes.Count-1].x, t, m_aNodesX );
            res.y = MathUtils.GetBezier( m_aNodes[0].y, m_aNodes[m_aNodes.Count-1].y, t, m_aNodesY );
            return res;
        }
    }
}
