/*
 * Draws immediate-mode lines with Unity's GL API. A single DrawLineManager is created on first
 * access to Instance and kept across scene loads. From OnRenderObject it binds a shared
 * alpha-blended, unculled colored material, pushes the GL matrix stack and raises OnDrawLines. The
 * static Draw helpers emit GL.LINES vertex pairs, so they belong inside those subscribers, within
 * the bound pass. Each helper first sets the model matrix from its matrix argument, or to identity
 * for the center-and-normal circle. Circles, arcs and tick rings all get their points from
 * GetCirclePointInPlane.
 */
using UnityEngine;

namespace VRMeeting.Gizmo3D{
	public class DrawLineManager : MonoBehaviour {
		// Will be called after all regular rendering is done
		public delegate void DrawLinesDelegate();
		/// <summary>
		/// Handlers run on every OnRenderObject call, with the material pass already bound and the
		/// matrix stack already pushed.
		/// </summary>
		public event DrawLinesDelegate OnDrawLines;

		/// <summary>
		/// Shared static material built on first render. HideAndDontSave keeps it out of the
		/// hierarchy and out of saved scenes.
		/// </summary>
		static Material lineMaterial;

		static void CreateLineMaterial () {

			// Unity's bool conversion treats a destroyed material as missing, so the material is
			// rebuilt if it was destroyed.
			if( !lineMaterial ) {

				// Unity has a built-in shader that is useful for drawing
				// simple colored things.
				lineMaterial = new Material( Shader.Find( "Hidden/Internal-Colored" ) );
				lineMaterial.hideFlags = HideFlags.HideAndDontSave;

				// Turn on alpha blending
				lineMaterial.SetInt( "_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha );
				lineMaterial.SetInt( "_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha );

				// Turn backface culling off
				lineMaterial.SetInt( "_Cull", (int)UnityEngine.Rendering.CullMode.Off );

				// Turn off depth writes
				lineMaterial.SetInt( "_ZWrite", 0 );
				lineMaterial.SetInt( "_ZTest", 0 );
			}
		}
 
		// Will be called after all regular rendering is done
		public void OnRenderObject() {
			CreateLineMaterial();

			// Bound before any subscriber emits vertices, so their lines use this blend and cull
			// setup.
			lineMaterial.SetPass( 0 );

			// Push and pop restore the matrix afterwards, so helpers that change the model matrix
			// do not affect later rendering.
			GL.PushMatrix();
			GL.MultMatrix( Matrix4x4.identity );

			if( OnDrawLines != null ) {
				OnDrawLines();
			}

			GL.PopMatrix();
		}

		static DrawLineManager instance;
		public static DrawLineManager Instance{
			get{
				// First access creates a host GameObject; DontDestroyOnLoad keeps subscribers'
				// drawing alive across scene changes.
				if( null == instance ){
					GameObject lineObj = new GameObject( "DrawLineManager" );
					DontDestroyOnLoad( lineObj );
					instance = lineObj.AddComponent< DrawLineManager >();
				}
				return instance;
			}
		}

		/// <summary>
		/// Vertices are in the space of _mat; identity means world coordinates.
		/// </summary>
		public static void DrawLine( Matrix4x4 _mat, Vector3 _start, Vector3 _end, Color _color ){
			GL.MultMatrix( _mat );

			GL.Begin( GL.LINES );
			GL.Color( _color );
			GL.Vertex3( _start.x, _start.y, _start.z );
			GL.Vertex3( _end.x, _end.y, _end.z );
			GL.End();
		}

		public static void DrawGrid( Matrix4x4 _mat, float _interval, int _linesInOneDir, Color _color, Color _axisLineColor )
		{
			// This value is negative, so each line runs from +interval·count to −interval·count.
			// Interval 0.1 with 10 lines per direction spans −1 to 1, with 21 lines per axis.
			float maxAbsPos = -_interval * _linesInOneDir;

			GL.MultMatrix( _mat );
			GL.Begin( GL.LINES );

			for( int i = -_linesInOneDir; i <= _linesInOneDir; i++ ){
				// Index 0 is the line through the origin and gets the axis color. This loop draws
				// the lines parallel to X in the local XY plane.
				if( i == 0 )
				{
					GL.Color( _axisLineColor );
				}
				else
				{
					GL.Color( _color );
				}
				GL.Vertex3( -maxAbsPos, i * _interval, 0.0f );
				GL.Vertex3( maxAbsPos, i * _interval, 0.0f );
			}

			// Second pass draws the lines parallel to Y, with the same coloring rule.
			for( int i = -_linesInOneDir; i <= _linesInOneDir; i++ )
			{
				if( i == 0 )
				{
					GL.Color( _axisLineColor );
				}
				else
				{
					GL.Color( _color );
				}
				GL.Vertex3( i * _interval, -maxAbsPos, 0.0f );
				GL.Vertex3( i * _interval, maxAbsPos, 0.0f );
			}

			GL.End();
		}

		// Draw in which plane?
		public enum DrawingPlane
		{
			XY,
			XZ,
			YZ
		}

		// Get a point on circle in a certain plane
		static Vector3 GetCirclePointInPlane( float _angleInRad, float _radius, DrawingPlane _plane ){
			// Angle 0 lies on the first axis in the plane's name (X for XY and XZ, Y for YZ), and
			// angles grow toward the second axis. For example, π/2 in XZ gives (0, 0, r).
			Vector3 ret = Vector3.zero;
			float x = Mathf.Cos( _angleInRad ) * _radius, y = Mathf.Sin( _angleInRad ) * _radius;
			switch( _plane ){
			case DrawingPlane.XY:
				ret = new Vector3( x, y, 0.0f );
				break;
			case DrawingPlane.XZ:
				ret = new Vector3( x, 0.0f, y );
				break;
			case DrawingPlane.YZ:
				ret = new Vector3( 0.0f, x, y );
				break;
			}

			return ret;
		}

		// Give a matrix
		public static void DrawCircle( Matrix4x4 _mat, float _radius, Color _color, DrawingPlane _plane, int _segments = 128 )
		{
			GL.MultMatrix( _mat );
			GL.Begin( GL.LINES );
			GL.Color( _color );

			Vector3 lastPt = GetCirclePointInPlane( 0.0f, _radius, _plane );
			// The last step ends at 2π, the same point as the start, so the loop closes; 128
			// segments emit 128 separate line pairs.
			for( int i = 1; i <= _segments; i++ ){
				Vector3 pt = GetCirclePointInPlane( i / (float)_segments * Mathf.PI * 2.0f, _radius, _plane );
				GL.Vertex3( lastPt.x, lastPt.y, lastPt.z );
				GL.Vertex3( pt.x, pt.y, pt.z );
				lastPt = pt;
			}

			GL.End();
		}

		// Given a center position and a normal
		public static void DrawCircle( Vector3 _position, Vector3 _normal, float _radius, Color _color, int _segments = 128 )
		{
			GL.MultMatrix( Matrix4x4.identity );
			GL.Begin( GL.LINES );
			GL.Color( _color );

			// Turns the circle's XZ plane, whose normal is up, so its normal matches _normal.
			// Positions are then in world space, because the model matrix is identity.
			Quaternion quat = Quaternion.FromToRotation( Vector3.up, _normal );

			Vector3 lastPt = _position + quat * GetCirclePointInPlane( 0.0f, _radius, DrawingPlane.XZ );
			for( int i = 1; i <= _segments; i++ ){
				float angle = i / (float)_segments * Mathf.PI * 2.0f;
				Vector3 pt = _position + quat * GetCirclePointInPlane( angle, _radius, DrawingPlane.XZ );
				GL.Vertex3( lastPt.x, lastPt.y, lastPt.z );
				GL.Vertex3( pt.x, pt.y, pt.z );
				lastPt = pt;
			}

			GL.End();
		}

		public static void DrawCircleInterval( Matrix4x4 _mat, float _radius, float _interval, float _length, Color _color, DrawingPlane _plane )
		{
			GL.MultMatrix( _mat );
			GL.Begin( GL.LINES );
			GL.Color( _color );
			// The tick count is truncated, then the ticks are spread evenly over a full turn.
			// Interval 15 gives 24 ticks 15° apart; interval 7 gives 51 ticks about 7.06° apart.
			int cnt = (int)( 360.0f / _interval );
			for( int i = 0; i < cnt; ++i )
			{
				float angle = i / (float)cnt * Mathf.PI * 2.0f;
				// Each tick runs inward from the circle by _length.
				Vector3 p0 = GetCirclePointInPlane( angle, _radius - _length, _plane), p1 = GetCirclePointInPlane( angle, _radius, _plane );
				GL.Vertex3( p0.x, p0.y, p0.z );
				GL.Vertex3( p1.x, p1.y, p1.z );
			}
			GL.End();
		}

        /// <summary>
        /// 绘制一个圆弧
        /// </summary>
        /// <param name="_mat"></param>
        /// <param name="_radius"></param>
        /// <param name="_startAngle">单位为度</param>
        /// <param name="_endAngle">单位为度</param>
        /// <param name="_color"></param>
        /// <param name="_plane"></param>
        /// <param name="_circleSegments"></param>
		public static void DrawArc( Matrix4x4 _mat, float _radius, float _startAngle, float _endAngle, Color _color, DrawingPlane _plane, int _circleSegments = 128 )
		{
			GL.MultMatrix( _mat );
			GL.Begin( GL.LINES );
			GL.Color( _color );

            // Angles in degrees map onto the same segment grid as DrawCircle; 128 segments gives
            // 2.8125° per segment.
            float deltaAngle = 360.0f / _circleSegments; // 每个分段的角度
            bool isPreLineSegmentFull = (0 == _startAngle % deltaAngle); // 起点的角度是否是整数分段
            bool isAfterLineSegmentFull = (0 == _endAngle % deltaAngle); // 终点的角度是否是整数分段
			// Worked example, 128 segments, 10° to 20°: 10 % 2.8125 = 1.5625, so start = 3 + 1 =
			// 4, and end = 7. A partial piece runs from 10° to segment 4, full segments run from 4
			// to 7, and a partial piece runs from 7 to 20°.
			int start = (int)( _startAngle / deltaAngle ) + (isPreLineSegmentFull ? 0 : 1); // 绘制的起始分段
			int end = (int)( _endAngle / deltaAngle ); // 绘制的终止分段

            if (start <= end)
			{
				if( !isPreLineSegmentFull )
				{
					Vector3 pt0 = GetCirclePointInPlane( ( start - 1 ) / (float)_circleSegments * Mathf.PI * 2.0f, _radius, _plane ),
                        pt1 = GetCirclePointInPlane(start / (float)_circleSegments * Mathf.PI * 2.0f, _radius, _plane);

					// Moves the earlier grid point toward segment start by the leftover fraction,
					// for example 1.5625 / 2.8125 ≈ 0.56. The interpolation runs along the chord,
					// so the cut point lies slightly inside the circle.
					pt0 = Vector3.Lerp( pt0, pt1, ( _startAngle % deltaAngle ) / deltaAngle );
					GL.Vertex3( pt0.x, pt0.y, pt0.z );
					GL.Vertex3( pt1.x, pt1.y, pt1.z );
				}

				Vector3 lastPt = GetCirclePointInPlane( start / (float)_circleSegments * Mathf.PI * 2.0f, _radius, _plane );
				for( int i = start + 1; i <= end; i++ )
				{
					Vector3 pt = GetCirclePointInPlane( i / (float)_circleSegments * Mathf.PI * 2.0f, _radius, _plane );
					GL.Vertex3( lastPt.x, lastPt.y, lastPt.z );
					GL.Vertex3( pt.x, pt.y, pt.z );
					lastPt = pt;
				}

				if( !isAfterLineSegmentFull )
				{
					Vector3 pt0 = GetCirclePointInPlane( end / (float)_circleSegments * Mathf.PI * 2.0f, _radius, _plane ),
                        pt1 = GetCirclePointInPlane((end + 1) / (float)_circleSegments * Mathf.PI * 2.0f, _radius, _plane);

					// Same cut for the end: the next grid point is pulled back to the end angle by
					// its leftover fraction.
					pt1 = Vector3.Lerp( pt0, pt1, ( _endAngle % deltaAngle ) / deltaAngle );
					GL.Vertex3( pt0.x, pt0.y, pt0.z );
					GL.Vertex3( pt1.x, pt1.y, pt1.z );
				}
			}
			else
			{
				// Reached when both angles fall inside one segment. For example, 3° to 5° gives
				// start 2 and end 1, and one chord piece is drawn between grid points 1 and 2, cut
				// at fractions 0.1875 / 2.8125 and 2.1875 / 2.8125.
				Vector3 pt_last = GetCirclePointInPlane( end / (float)_circleSegments * Mathf.PI * 2.0f, _radius, _plane ),
                    pt_curr = GetCirclePointInPlane(start / (float)_circleSegments * Mathf.PI * 2.0f, _radius, _plane);

				Vector3 pt0 = Vector3.Lerp( pt_last, pt_curr, (_startAngle % deltaAngle) / deltaAngle ),
					pt1 = Vector3.Lerp( pt_last, pt_curr, (_endAngle % deltaAngle) / deltaAngle );

				GL.Vertex3( pt0.x, pt0.y, pt0.z );
				GL.Vertex3( pt1.x, pt1.y, pt1.z );
			}

			GL.End();
		}

		// _startPos World Space Start Position of Grid
		// _endPos World Space End Position of Grid
		// _interval Division Line Length Every Interval
		// _divLen Scale of each round division
		// _largeInterval Large division length every large interval
		// _largeDivLen Length of large division
		// _largeDivColor Large division color

		public static void DrawDividingRule( Matrix4x4 _mat, Vector3 _startPos, Vector3 _endPos, float _interval, float _divLen, float _largeInterval, float _largeDivLen, Color _largeDivColor, Color _color )
		{
			GL.MultMatrix( _mat );
			GL.Begin( GL.LINES );
			GL.Color( _color );

			// The baseline is drawn first in the normal color, then the ticks.
			GL.Vertex3( _startPos.x, _startPos.y, _startPos.z );
			GL.Vertex3( _endPos.x, _endPos.y, _endPos.z );

			Vector3 lineDir = _endPos - _startPos;
			Vector3 normDir = lineDir.normalized;
			// Ticks point along the part of up that is perpendicular to the line in _mat's space,
			// so on a horizontal rule they stand straight up.
			Vector3 upOrthoDir = Vector3.up - Vector3.Project( Vector3.up, normDir );
			upOrthoDir = upOrthoDir.normalized;

			// Rounded ticks per large tick: a large interval of 1.0 over 0.1 gives 10, so indices
			// 0, 10, 20 get the large length and color.
			int instanceBetweenNormalTalllLine = (int)( _largeInterval / _interval + 0.5f );
			// Rounded tick count: a 2.0-long line at 0.1 gives 20, and the inclusive loop draws 21
			// ticks including both ends. A 2.04 line also gives 20, so its last tick sits at 2.0.
			int divisionCount = (int)( lineDir.magnitude / _interval + 0.5f );

			for( int i = 0; i <= divisionCount; ++i )
			{
				Color lineCol = _color;
				float lineLen = _divLen;
				if( i % instanceBetweenNormalTalllLine == 0 )
				{
					lineCol = _largeDivColor;
					lineLen = _largeDivLen;
				}
				Vector3 p0 = _startPos + normDir * ( i * _interval ), p1 = p0 + upOrthoDir * lineLen;

				GL.Color( lineCol );
				GL.Vertex3( p0.x, p0.y, p0.z );
				GL.Vertex3( p1.x, p1.y, p1.z );
			}


			GL.End();
		}
	}
}
