/*
 * Mirrors this GameObject's camera image vertically, horizontally or both by scaling its
 * projection matrix. The flip is applied on Start and OnEnable, and the default projection is
 * restored on OnDisable.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
	public class CameraFlip : MonoBehaviour 
	{
		public  bool upDownFlip = true;
		public  bool leftRightFlip = true;


		void Start()
		{
			Camera camera = gameObject.GetComponent<Camera>();
			if (camera)
			{
				FlipCamera(camera);
			}
		}

		public void FlipCamera(Camera camera = null)
		{
			camera = gameObject.GetComponent<Camera>();
			camera.ResetWorldToCameraMatrix();
			camera.ResetProjectionMatrix();
			Matrix4x4 mat = camera.projectionMatrix;
			//任意方向翻转镜头
			if (upDownFlip)
			{
				mat *= Matrix4x4.Scale(new Vector3(1, -1, 1));
			}
			if (leftRightFlip)
			{
				mat *= Matrix4x4.Scale(new Vector3(-1, 1, 1));
			}
			camera.projectionMatrix = mat;
		}
			
		void OnPreRender()
		{
			// A single mirror reverses triangle winding, so culling is inverted only when exactly
			// one axis is flipped. Two flips cancel each other out.
			GL.invertCulling = upDownFlip != leftRightFlip;
		}

		void OnPostRender()
		{
			GL.invertCulling = false;
		}

		void OnEnable()
		{
			Camera camera = gameObject.GetComponent<Camera>();
			if (camera)
			{
				FlipCamera(camera);
			}
		}

		void OnDisable()
		{
			Camera camera = gameObject.GetComponent<Camera>();
			camera.ResetProjectionMatrix();
		}


	}
}
