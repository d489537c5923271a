/*
 * Drives a spark particle effect stretched between two fire points. Awake prepares the child
 * particle system and hides it. Setting must supply both points before Play does anything. Play
 * moves, scales and aims the effect and starts a short burst, which DelayHide stops after the
 * delay.
 */
namespace VLabGeneralAbility {
using UnityEngine;
using UnityEngine.UI;
using VLab;
/// <summary>
/// 电火花 - 特效控制器
/// </summary>
public class DischargeEffectController : MonoBehaviour {

	const string EFFECT_ID = "electric_ganyingqidianji";

	const float START_SIZE = 0.041f;

	Transform leftFirePoint;
	Transform rightFirePoint;

	ParticleSystem dischargeParticle;

	const ParticleSystemShapeType shapeType = ParticleSystemShapeType.SingleSidedEdge;

    void Awake() {
        
        this.dischargeParticle = this.transform.GetComponentInChildren<ParticleSystem>();

		if(dischargeParticle != null)
		{
			
			dischargeParticle.transform.parent = this.transform;
			dischargeParticle.transform.localPosition = Vector3.zero;
			dischargeParticle.transform.localEulerAngles = new Vector3(90, -90, 0);

			var shapeModule = dischargeParticle.shape;

			shapeModule.shapeType = shapeType;

			dischargeParticle.Stop();

            dischargeParticle.gameObject.SetActive(false);
        }
    }

	public void Setting(Transform leftFirePoint,Transform rightFirePoint) {
		this.leftFirePoint = leftFirePoint;
		this.rightFirePoint = rightFirePoint;
	}

	public void Play(float delayTime = 0.02f) {
		if(this.leftFirePoint != null && this.rightFirePoint != null && this.dischargeParticle != null)
		{

			this.transform.position = this.rightFirePoint.position;

			float distance = Vector3.Distance(this.leftFirePoint.position,this.rightFirePoint.position);

			// The x scale grows linearly with the gap, while z is clamped to 0.1–1. A gap of
			// 0.0205 gives x 0.5 and z 0.5, and a gap of 0.082 gives x 2 and z 1.
			float percent_x = distance / START_SIZE;
			float percent_z = Mathf.Clamp(distance / START_SIZE, 0.1f ,1);

			this.dischargeParticle.transform.localScale = new Vector3(percent_x, this.dischargeParticle.transform.localScale.y, percent_z);

			// A burst that is already playing is not restarted, but the position, scale and aim
			// still update on each call.
			if(!dischargeParticle.isPlaying)
			{
				this.dischargeParticle.gameObject.SetActive(true);
				this.dischargeParticle.Play();

				// Invoke calls the method by name, so renaming DelayHide would break the scheduled
				// stop.
				this.Invoke("DelayHide",delayTime);
			}

			this.transform.LookAt(this.leftFirePoint.position, Vector3.up);
		}
	}

	void DelayHide() {
		if(this.dischargeParticle != null) {
			this.dischargeParticle.Stop();
		}
	}

	public void Stop() {
        this.gameObject.SetActive(true);
	}
}

}
