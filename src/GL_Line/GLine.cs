/*
 * Draws an oscilloscope-style trace with immediate-mode GL lines in this object's local space.
 * FixedUpdate polls the circuit manager for the component named by OscilloscopeCompId and replaces
 * cinputs with the latest X/Y voltage arrays. OnRenderObject then maps each sample through
 * Operation and emits a line segment for each pair of consecutive samples that passes CheckPos and
 * the jump-distance test. Nothing is polled or drawn while On_Off is false.
 */
using System;
using UnityEngine;
using Nd.Lab.CircuitSDK;

namespace VLabGeneralAbility.GL_Line
{
	public class GLine : MonoBehaviour
	{
		#region Public变量
		[SerializeField]
		bool on_Off;
		
		public bool On_Off
		{
			get { return on_Off; }
			set { on_Off = value; }
		}

		[SerializeField]
		bool debugBorder;

		public bool DebugBorder
		{
			get { return debugBorder; }
			set { debugBorder = value; }
		}

		[SerializeField]
		Vector2 screenParam = Vector2.one;

		public Vector2 ScreenParam
		{
			get { return screenParam; }
			set
			{
				// Values outside (0, 1] on either axis reset both axes to 1, so a bad scale cannot
				// zero out or enlarge the trace.
				if (value.x <= 0 || value.x > 1f || value.y <= 0 || value.y > 1f)
					value = Vector2.one;
				screenParam = value;
			}
		}

		[SerializeField]
		Vector3 enhance = Vector3.one;
		public Vector3 Enhance
		{
			get { return enhance; }
			set { enhance = value; }
		}

		[SerializeField]
		Vector3 offset = Vector3.zero;
		public Vector3 Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		[SerializeField]
		Vector2 x_Border = Vector2.one;
		public Vector2 X_Border
		{
			get { return x_Border; }
			set { x_Border = value; }
		}

		[SerializeField]
		Vector2 y_Border = Vector2.one;
		public Vector2 Y_Border
		{
			get { return y_Border; }
			set { y_Border = value; }
		}

		[SerializeField]
		Vector2 z_Border = Vector2.one;
		public Vector2 Z_Border
		{
			get { return z_Border; }
			set { z_Border = value; }
		}

		[SerializeField]
		[Range(0, 1f)]
		float brightness = 1f;
		public float Brightness
		{
			get { return brightness; }
			set
			{
				// Out-of-range input falls back to full brightness rather than being clamped.
				if (value < 0 || value > 1f)
					value = 1f;
				brightness = value;
			}
		}

		[SerializeField]
		Color color = Color.green;
		public Color lineColor
		{
			get { return color; }
			set { color = value; }
		}

		string oscilloscopeCompId = string.Empty;
		public string OscilloscopeCompId
		{
			get { return oscilloscopeCompId; }
			set { oscilloscopeCompId = value; }
		}

		#endregion
		#region Private变量
		Material lineMaterial;
		#endregion
		
		void CreateLineMaterial()
		{
			// The material is created lazily on first render and reused; HideAndDontSave keeps it
			// out of the scene and out of saves.
			if (!lineMaterial)
			{
				Shader shader = Shader.Find("Hidden/Internal-Colored");
				lineMaterial = new Material(shader)
				{
					hideFlags = HideFlags.HideAndDontSave
				};
				// Standard alpha blending, so Brightness (written into alpha) fades the trace;
				// culling and depth writes are off so lines show from both sides and do not
				// occlude other geometry.
				lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
				lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
				lineMaterial.SetInt("_ZWrite", 0);
			}
		}

		public class CircuitInput {
			public int array_Size;

			public double [] x_Voltage;

			public double [] y_Voltage;
			
		}

		public System.Collections.Generic.List<CircuitInput> cinputs = new System.Collections.Generic.List<CircuitInput>();

		void FixedUpdate()
		{
			// With no component id there is nothing to query, so cinputs keeps whatever it last
			// held.
			if (!on_Off||string.IsNullOrEmpty(OscilloscopeCompId))
				return;
			try
			{
				OscilloscopeData data = CircuitManager.singleton.GetOscilloscopeData(OscilloscopeCompId);
				if (data != null)
				{
					var ci = new CircuitInput();
					ci.array_Size = data.ArraySize;
					ci.x_Voltage = data.XDataArray;
					ci.y_Voltage = data.YDataArray;
					// Only the newest sample set is kept, so the list holds at most one entry
					// after a successful poll.
					cinputs.Clear();
					cinputs.Add(ci);
				}
			}
			catch (Exception )
			{
				Debug.LogError("错误运行,请检查参数是否正确！");
			}
		}
		/// <summary>
		/// 摄像机回调
		/// </summary>
		void OnRenderObject()
		{
			if (!On_Off)
				return;
			CreateLineMaterial();
			lineMaterial.SetPass(0);
			GL.PushMatrix();
			// Vertices are given in local coordinates; this matrix places them at the object's
			// transform.
			GL.MultMatrix(transform.localToWorldMatrix);
			GL.Begin(GL.LINES);
			if (DebugBorder)
				DrawBorder();
			for(int i = 0, size = cinputs.Count;i != size; ++i)
			{
				DrawLine(cinputs[i]);
			}
			GL.End();
			GL.PopMatrix();
		}
		/// <summary>
		/// 绘制线
		/// </summary>
		void DrawLine(CircuitInput _ci)
		{
			// Either array being empty skips the trace, since element 0 of both is read below.
			if (_ci.x_Voltage.Length == 0
				|| _ci.y_Voltage.Length == 0)
				return;
			GL.Color(color * new Vector4(1, 1, 1, Brightness));
			Vector3 oldPos = new Vector3((float)_ci.x_Voltage[0], (float)_ci.y_Voltage[0], 0);
			Vector3 oldEnhancePos = Operation(oldPos);
			// The loop runs to array_Size, capped at the length of the shorter array.
			int count = Math.Min(_ci.array_Size, Math.Min(_ci.x_Voltage.Length, _ci.y_Voltage.Length));
			// Starting at 0 makes the first segment run from sample 0 to itself, a zero-length
			// line.
			for (int i = 0; i < count; i++)
			{
				Vector3 newPos = new Vector3((float)_ci.x_Voltage[i], (float)_ci.y_Voltage[i], 0);
				Vector3 newEnhancePos = Operation(newPos);
				//检查符合以边框，小于边框值会绘制
				if (CheckPos(newEnhancePos) && Vector3.Distance(newPos, oldPos) <= 0.3f) {
					GL.Vertex3(oldEnhancePos.x, oldEnhancePos.y, oldEnhancePos.z);
					GL.Vertex3(newEnhancePos.x, newEnhancePos.y, newEnhancePos.z);
				}
				// Previous points advance even when a segment is skipped, so the next segment
				// never bridges a gap.
				oldEnhancePos = newEnhancePos;
				oldPos = newPos;
			}
		}
		/// <summary>
		/// 运算
		/// </summary>
		Vector3 Operation(Vector3 _vec)
		{
			// X and Y are scaled, shifted, then multiplied by ScreenParam; Z gets no screen
			// factor. Example: x=2, Enhance.x=0.5, Offset.x=1, ScreenParam.x=0.5 gives
			// (1+1)*0.5=1.
			_vec = new Vector3((_vec.x * Enhance.x + Offset.x) * ScreenParam.x, (_vec.y * Enhance.y + Offset.y) * ScreenParam.y, (_vec.z * Enhance.z + Offset.z));
			return _vec;
		}
		void DrawBorder()
		{
			// Four vertex pairs give the left, right, bottom and top edges, assuming each border's
			// x component is its minimum.
			GL.Color(Color.red);
			GL.Vertex3(x_Border.x, y_Border.x, 0);
			GL.Vertex3(x_Border.x, y_Border.y, 0);
			GL.Vertex3(x_Border.y, y_Border.y, 0);
			GL.Vertex3(x_Border.y, y_Border.x, 0);
			GL.Vertex3(x_Border.x, y_Border.x, 0);
			GL.Vertex3(x_Border.y, y_Border.x, 0);
			GL.Vertex3(x_Border.x, y_Border.y, 0);
			GL.Vertex3(x_Border.y, y_Border.y, 0);
		}
		/// <summary>
		/// 检查是否符合边框
		/// </summary>
		bool CheckPos(Vector3 _pos)
		{
			// Bounds are inclusive; if a border's x exceeds its y, no point passes and no trace is
			// drawn.
			if (_pos.x >= x_Border.x && _pos.x <= x_Border.y && _pos.y >= y_Border.x && _pos.y <= y_Border.y && (_pos.z >= z_Border.x && _pos.z <= z_Border.y))
				return true;
			else
				return false;
		}
	}
}
