/*
 * Builds and drives charge particle effects for two groups of mount points, a closer side and a
 * further side. The constructor turns each EffectSetting into a ChargeEffectController and sums
 * each side's per-setting maximum counts. For each setting it reuses a matching controller already
 * under the setting's effectRoot, or else attaches a new one to the loaded "ElectricCharge"
 * particle system. Play calls then split a requested charge count across one side's controllers in
 * proportion to those maxima, using the induction maxima when the mode is InductionEffect. The
 * index overloads skip the split and send the whole count to a single controller.
 */
namespace VLabGeneralAbility {
using UnityEngine;
using VLab;

/// <summary>
/// 电荷特效产生器
/// </summary>
public class ChargeEffectGenerator {

    const string EFFECT_CHARGE = "ElectricCharge";

    /// <summary>
    /// Parallel to the settings array passed in. A slot stays null where its setting is null or no
    /// controller could be made, and the whole array stays null when no settings array is given.
    /// </summary>
    ChargeEffectController[] closerChargeControllers;
    ChargeEffectController[] furtherChargeControllers;

    /// <summary>
    /// 近端所有电荷总数
    /// </summary>
    public int closerTotalChargeCount = 0;
    /// <summary>
    /// Sum of maxChargeCountForInduction over the closer settings, used as the denominator for the
    /// proportional split in induction mode.
    /// </summary>
    public int closerTotalChargeCountForInduction = 0;

    /// <summary>
    /// 远端所有电荷总数
    /// </summary>
    public int furtherTotalChargeCount = 0;
    /// <summary>
    /// Further-side counterpart of the induction total, used the same way by PlayFurtherEffects.
    /// </summary>
    public int furtherTotalChargeCountForInduction = 0;


    public ChargeEffectGenerator(
        EffectSetting[] closerChargeEffectSettings, 
        EffectSetting[] furtherChargeEffectSettings) {

        // closer
        if (closerChargeEffectSettings != null) {
            this.closerChargeControllers = 
                new ChargeEffectController[closerChargeEffectSettings.Length];

            int total = closerChargeEffectSettings.Length;

            for (int i = 0 ; i < total ; ++i) {
                this.closerChargeControllers[i] = 
                    GenerateChargeEffectController(closerChargeEffectSettings[i]);

                // Counts are added for every non-null setting even when its controller came back
                // null, so the totals can include shares that no controller will play.
                if (closerChargeEffectSettings[i] != null) {
                    closerTotalChargeCount += closerChargeEffectSettings[i].maxChargeCount;
                    closerTotalChargeCountForInduction += closerChargeEffectSettings[i].maxChargeCountForInduction;
                }
            }
        }

        // further
        if (furtherChargeEffectSettings != null) {
            this.furtherChargeControllers = 
                new ChargeEffectController[furtherChargeEffectSettings.Length];

            int total = furtherChargeEffectSettings.Length;

            for (int i = 0 ; i < total ; ++i) {
                this.furtherChargeControllers[i] = 
                    GenerateChargeEffectController(furtherChargeEffectSettings[i]);

                if (furtherChargeEffectSettings[i] != null) {
                    furtherTotalChargeCount += furtherChargeEffectSettings[i].maxChargeCount;
                    furtherTotalChargeCountForInduction += furtherChargeEffectSettings[i].maxChargeCountForInduction;
                }
            }
        }

    }


    /// <summary>
    /// Returns null and logs an error when the setting is null, the particle system can't be loaded
    /// or effectRoot is missing. Otherwise it parents the loaded system under effectRoot, applies
    /// the setting's local transform and start size, and hands the setting to a newly added
    /// controller.
    /// </summary>
    public static ChargeEffectController GenerateEffectController(EffectSetting setting) {
        if (setting == null)
            return null;

        ParticleSystem ps = ResourcesManager.Instance.LoadParticleSystem(EFFECT_CHARGE);

        if (ps == null) {
            Debug.LogError("[ChargeEffectGenerator] Could Not Found Effect Charge ParticleSystem .");
            return null;
        }

        if (setting.effectRoot == null) {
            Debug.LogError("[ChargeEffectGenerator] setting's effect root is null becasue effect root is required.");
            return null;
        }

        // Parenting comes before the local position, rotation and scale so that those values are
        // measured relative to effectRoot.
        ps.transform.SetParent(setting.effectRoot);
        ps.transform.localPosition = setting.effectLocalPosition;
        ps.transform.localEulerAngles = setting.effectLocalRotation;
        ps.transform.localScale = setting.effectLocalScale;

        ps.startSize = setting.particleStartSize;

        var cec = ps.gameObject.AddComponent<ChargeEffectController>();
        if (cec != null) {
            // Storing the setting here is what lets GenerateChargeEffectController find this
            // controller again later by comparing references.
            cec.EffectSetting = setting;
        }

        return cec;
    }


    /// <summary>
    /// Effect Controller Generate .
    /// </summary>
    /// <param name="es"></param>
    /// <returns></returns>
    private ChargeEffectController GenerateChargeEffectController(EffectSetting es) {
        if (es == null)
            return null;

        if (es.effectRoot == null)
        {
            Debug.LogError("ChargeEffectGenerator ... GenerateChargeEffectController failed , Bescause EffectSetting effectRoot not set.");
            return null;
        }

        // Only direct children of effectRoot are searched, for a controller whose EffectSetting is
        // this same instance, so building from the same settings again reuses the existing
        // effects. A different setting instance with equal values does not match.
        int childCount = es.effectRoot.childCount;
        if (childCount >= 1) {
            for (int i = 0 ; i < childCount ; ++i) {
                var childTransform = es.effectRoot.GetChild(i);
                if (childTransform == null) continue;
                var cec = childTransform.GetComponent<ChargeEffectController>();
                if (cec == null) {
                    continue;
                }
                if (cec.EffectSetting == es) {
                    return cec;
                }
            }

            // Generate
            return GenerateEffectController(es);
        }
        else {
            // Generate
            return GenerateEffectController(es);
        }
    }

    /// <summary>
    /// Every controller but the last gets its truncated share of chargeCount, and the last gets
    /// whatever remains, so the parts add up to chargeCount. Example: maxima 10, 20 and 30 (total
    /// 60) with chargeCount 7 give 1 (1.17 truncated), 2 (2.33 truncated) and 7 − 1 − 2 = 4.
    /// </summary>
    private void Play(ChargeEffectController[] cecs, int chargeCount, int total, bool isInductionCharge = false) {
        // A zero total returns early, which also keeps the share computation from dividing by
        // zero.
        if (cecs == null || total == 0) {
            return;
        }

        if (cecs.Length == 1) {
            if (cecs[0] != null) {
                cecs[0].Play(chargeCount, false);
            }
            return;
        }

        int leftCount = chargeCount;
        for (int i = 0, length = cecs.Length ; i < length ;++i) {
            // A null slot before the last is skipped without subtracting anything, so its share
            // ends up in the last controller's remainder.
            if (cecs[i] == null) continue;
            if (i != length -1 ) {
                float percent = (float)(isInductionCharge ? cecs[i].EffectSetting.maxChargeCountForInduction : cecs[i].EffectSetting.maxChargeCount) / total;
                int cc = (int)(percent * chargeCount);
                cecs[i].Play(cc, isInductionCharge);
                leftCount -= cc;
            }
            else {
                cecs[i].Play(leftCount, isInductionCharge);
            }
        }
    }


    /// <summary>
    /// 静电方式播放
    /// </summary>
    /// <param name="chargeCount"></param>
    public void PlayCloserEffects(int chargeCount, EffectMode mode = EffectMode.ElectrostaticEffect) {
        // Any mode other than ElectrostaticEffect takes the induction path with the induction
        // total.
        if (mode == EffectMode.ElectrostaticEffect) {
            this.Play(this.closerChargeControllers, chargeCount, this.closerTotalChargeCount, false);
        }
        else {
            this.Play(this.closerChargeControllers, chargeCount, this.closerTotalChargeCountForInduction, true);
        }
    }

    /// <summary>
    /// Sends the whole chargeCount to one closer controller; an index out of range or a null slot
    /// is ignored silently.
    /// </summary>
    public void PlayCloserEffects(int chargeCount, int index, EffectMode mode = EffectMode.ElectrostaticEffect) {
        if (this.closerChargeControllers == null) return;
        
        if (index < 0 || index >= this.closerChargeControllers.Length) {
            return;
        }

        var cec = this.closerChargeControllers[index];
        if (cec != null) {
            cec.Play(chargeCount, mode == EffectMode.InductionEffect);
        }
    }


    /// <summary>
    /// Same proportional split as PlayCloserEffects, over the further controllers and totals.
    /// </summary>
    public void PlayFurtherEffects(int chargeCount, EffectMode mode = EffectMode.ElectrostaticEffect) {

        if (mode == EffectMode.ElectrostaticEffect) {
            this.Play(this.furtherChargeControllers, chargeCount, this.furtherTotalChargeCount, false);
        }
        else {
            this.Play(this.furtherChargeControllers, chargeCount, this.furtherTotalChargeCountForInduction, true);
        }
    }

    public void PlayFurtherEffects(int chargeCount, int index, EffectMode mode = EffectMode.ElectrostaticEffect) {
        if (this.furtherChargeControllers == null) return;
        
        if (index < 0 || index >= this.furtherChargeControllers.Length) {
            return;
        }

        var cec = this.furtherChargeControllers[index];
        if (cec != null) {
            cec.Play(chargeCount, mode == EffectMode.InductionEffect);
        }
    }

    /// <summary>
    /// 电荷特效设置
    /// </summary>
    public class EffectSetting {

        public Transform    effectRoot;                 // 效果挂载节点
        public Vector3      effectLocalPosition;        // 效果节点本地位置
        public Vector3      effectLocalRotation;        // 效果节点本地旋转
        public Vector3      effectLocalScale;           // 效果节点本地缩放
        public BaseEffectShape effectShape;             // 效果形状配置 ( 形状范围对应曲线显示的单条线的长度 : 尽量保持0.01的等分，例如板可能是等分0.02 )
        public int      maxChargeCount;                 // 电荷的最大数量
        public float    particleStartSize;              // 单个粒子的大小 ( 对应板上单条曲线的显示时间  0.016 大概对应5.54秒的总长 , 粒子设定速度在4020mm/s 左右 ) k * 0.98 = startSize , k = (2552 × e ^ -0.01008 × startSize)
        public int      maxChargeCountForInduction;     // 电荷的最大数量

        public EffectSetting(
            Transform   effectRoot,
            Vector3     effectLocalPosition,
            Vector3     effectLocalRotation,
            Vector3     effectLocalScale,
            BaseEffectShape effectShape,
            int         maxChargeCount,
            float       particleStartSize = 0.016f,
            int         maxChargeCountForInduction = -1
        ) {
            this.effectRoot = effectRoot;
            this.effectLocalPosition = effectLocalPosition;
            this.effectLocalRotation = effectLocalRotation;
            this.effectLocalScale = effectLocalScale;
            this.effectShape = effectShape;
            this.maxChargeCount = maxChargeCount;
            this.particleStartSize = particleStartSize;
            // −1 works as a sentinel meaning the same as maxChargeCount, so passing a
            // maxChargeCount of 50 with no induction value stores 50 for both.
            this.maxChargeCountForInduction = maxChargeCountForInduction == -1 ? maxChargeCount : maxChargeCountForInduction;
        }
    }

    public enum EffectMode {
        ElectrostaticEffect = 0,                    // 静电效应
        InductionEffect               ,             // 感应效应
    }
}

}
