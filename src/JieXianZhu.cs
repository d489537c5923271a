/*
 * Drives the visuals of one wire connection point in a virtual circuit: a nut that can be tweened
 * up or down, a binding-post object that can be shown, and a set of feedback effect objects placed
 * under this transform. Init registers the DaoXianConnectPoint with LabObjectManager's
 * jieXianZhuManager and sets Leap. Setting Leap finds the nut and post children by name, records
 * the nut heights and instantiates the effect prefabs. CircuitLeapFeedBackState later switches
 * those effects from the given state, whether a wire head is linked through the connect point, and
 * IsConnectEnable. OnDestroy unregisters the connect point again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Highlighting;
using LY.VLab.System;
using LY.VLab.Transaction;
using UnityEngine;
using VLabGeneralAbility;
using VLabFeatures;

namespace VLabGeneralAbility
{
public class JieXianZhu : MonoBehaviour
{
	public bool big = false;
    /// <summary>
    /// Copied from Leap.SetPosition; when true, FindNutAndBindingPost searches for the binding post
    /// under the grandparent instead of this transform.
    /// </summary>
    public bool setxian002 = false;
    /// <summary>
    /// When false, CircuitLeapFeedBackState only records the state and leaves all effects as they
    /// are.
    /// </summary>
    public bool effectEnable = true;
    /// <summary>
    /// Source of the linked-head check behind HaveLineHead and the effect selection.
    /// </summary>
    public DaoXianConnectPoint mConnectPoint = null;
    /// <summary>
    /// Last state passed to CircuitLeapFeedBackState, whether or not effects were shown for it.
    /// </summary>
    private LeapFeedbackState mState = LeapFeedbackState.None;

	public bool HaveLineHead
    {
		get
        {
			// Recomputed from the connect point on every read, so it never goes stale.
			return CheckLinkLineHead();
		}
	}

    public bool IsConnectEnable
    {
        get
        {
            return _bIsConnectEnable;
        }

        set
        {
            // Only stores the flag; effects shown now stay until the next CircuitLeapFeedBackState
            // call.
            if (_bIsConnectEnable != value)
            {
                _bIsConnectEnable = value;
            }
        }
    }

    public bool IsShowWireColling
    {
        get
        {
            return _bIsShowWireColling;
        }

        set
        {
            if (_bIsShowWireColling != value)
            {
                _bIsShowWireColling = value;
				// Unlike IsConnectEnable, a change here immediately refreshes the binding-post
				// visibility.
				ShowLeapBingdingEffect(HaveLineHead);
			}
        }
    }

    public LeapShowState SLeapShowState
    {
        get
        {
            // Decides in CircuitLeapFeedBackState whether the plier effects or the line effects
            // are used.
            return _bSetLeapShowState;
        }
        set
        {
            _bSetLeapShowState = value;
        }
    }

    public Leap Leap
    {
        get
        {
            return m_Leap;
        }
        set
        {
            m_Leap = value;
            // The flags are copied before FindNutAndBindingPost runs, because that lookup reads
            // setxian002.
            big = value.IsBig;
            setxian002 = value.SetPosition;
            FindNutAndBindingPost(value);
            AddLeapStateEffect();
        }
    }

	public GameObject GoBindingPost;
    public GameObject EyujiaBindingPost;

    public GameObject GoNut;

    /// <summary>
    /// Set as soon as a nut animation starts, not when it ends.
    /// </summary>
    public bool isRisen = true;

    /// <summary>
    /// Lowered local Y for the nut, computed in FindNutAndBindingPost.
    /// </summary>
    public float offset = 0f;
    private string EyujiaPath = "Eyujia";

    private Vector3 NutOrgPos;
    public Vector3 NutStartPos;
    public Vector3 NutEndPos;

    private GameObject effectCanLink = null;
    private GameObject effectGuideLink = null;
    private GameObject effectJustLink = null;
    private GameObject effectHaveLink = null;
    private GameObject effectCanNotLink = null;
	private GameObject effectPlier = null;
    private GameObject effectPlierGhost = null;
	private GameObject effectPlierGuide = null;

    /// <summary>
    /// The nut tween currently running, if any.
    /// </summary>
    Sequence sequence;
    private Leap m_Leap;
    /// <summary>
    /// Static, so one material is shared by the ghost objects of every instance.
    /// </summary>
    private static Material ghostMaterial;
    private bool _bIsConnectEnable = true;
    private bool _bIsShowWireColling = true;
    private LeapShowState _bSetLeapShowState = LeapShowState.Normal;

	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		if (GoNut)
			NutOrgPos = GoNut.transform.localPosition;

		ShowLeapBingdingEffect(HaveLineHead);
	}

	public LeapFeedbackState GetCurrentLeapState()
    {
		return mState;
    }
    public void DoNutAnimation(bool bRise)
    {
        sequence.Complete();
        // Completing the previous sequence first jumps it to its end values, so the new tween
        // starts from a settled nut.
        sequence = DOTween.Sequence();
        // Rising spins +360° and moves to NutStartPos.y; lowering spins -360° and moves to offset,
        // both in parallel over 0.3 s.
        sequence.Append(GoNut.transform.DOLocalRotate(new Vector3(0, bRise ? 360 : -360, 0), 0.3f, RotateMode.FastBeyond360));
        sequence.Join(GoNut.transform.DOLocalMoveY(bRise ? NutStartPos.y : offset, 0.3f, false));
        isRisen = bRise;
    }

    public void DoNutRise(bool bRise)
    {
        Vector3 localPosition = GoNut.transform.localPosition;
        // Same end positions as DoNutAnimation, but applied at once without a tween.
        localPosition.y = bRise ? NutStartPos.y : offset;
        GoNut.transform.localPosition = localPosition;
        isRisen = bRise;
    }

    public void DoHaveLinkLeap()
    {
        // The have-link effect appears after a 0.2 s delay (see HaveLinkLeap).
        StartCoroutine(HaveLinkLeap());
    }

    private void AddLeapStateEffect()
    {
        try
        {
            // The five line effects are created unconditionally. If a load or setup throws, the
            // catch logs it and the effects after it are not created.
            GameObject effect_line_canLink = ResourceHelper.Load<GameObject>("ElementEffect/effect_line_canLink");
            effectCanLink = UnityEngine.Object.Instantiate(effect_line_canLink);
            InitEffect(effectCanLink);

            GameObject effect_line_guideLink = ResourceHelper.Load<GameObject>("ElementEffect/effect_line_guideLink");
            effectGuideLink = UnityEngine.Object.Instantiate(effect_line_guideLink);
            InitEffect(effectGuideLink);

            GameObject effect_line_justLink = ResourceHelper.Load<GameObject>("ElementEffect/effect_line_justLink");
            effectJustLink = UnityEngine.Object.Instantiate(effect_line_justLink);
            InitEffect(effectJustLink);

            GameObject effect_line_haveLink = ResourceHelper.Load<GameObject>("ElementEffect/effect_line_haveLink");
            effectHaveLink = UnityEngine.Object.Instantiate(effect_line_haveLink);
            InitEffect(effectHaveLink);

            GameObject effect_line_canNotLink = ResourceHelper.Load<GameObject>("ElementEffect/effect_line_canNotLink");
            effectCanNotLink = UnityEngine.Object.Instantiate(effect_line_canNotLink);
            InitEffect(effectCanNotLink);

            GameObject effect_line_plier = ResourceHelper.Load<GameObject>("ElementEffect/effect_line_plier");
            // The plier effects exist only if that prefab loads.
            if (null != effect_line_plier)
            {
                effectPlier = UnityEngine.Object.Instantiate(effect_line_plier);
                InitPlierEffect(effectPlier);
                // The ghost and guide objects are combined-mesh copies of the plier prefab drawn
                // with GhostMaterial.
                effectPlierGhost = InitPlierGhost(effect_line_plier, "effect_eyjia_ghost");
                effectPlierGuide = InitPlierGhost(effect_line_plier, "effect_eyjia_guid");
                if (null != effectPlierGuide)
                {
                    MeshRenderer mr = effectPlierGuide.GetComponent<MeshRenderer>();
                    // Renderer.material gives this renderer its own material copy, so the yellow
                    // rim does not change the shared GhostMaterial.
                    mr.material.SetColor("_RimColor", Color.yellow);
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("AddLeapStateEffect:" + (ex.InnerException ?? ex).Message);
        }
    }

    private void DeleteLeapStateEffet()
    {
        // Destroy is deferred by Unity to the end of the frame.
        if (effectCanLink != null) UnityEngine.Object.Destroy(effectCanLink);
        if (effectGuideLink != null) UnityEngine.Object.Destroy(effectGuideLink);
        if (effectJustLink != null) UnityEngine.Object.Destroy(effectJustLink);
        if (effectHaveLink != null) UnityEngine.Object.Destroy(effectHaveLink);
        if (effectCanNotLink != null) UnityEngine.Object.Destroy(effectCanNotLink);
        if (effectPlier != null) UnityEngine.Object.Destroy(effectPlier);
        if (effectPlierGhost != null) UnityEngine.Object.Destroy(effectPlierGhost);
        if (effectPlierGuide != null) UnityEngine.Object.Destroy(effectPlierGuide);
    }

    public bool Remove()
    {
        // Unlike SelfDestroy, this also destroys the connect point's GameObject.
        if (mConnectPoint != null)
            Destroy(mConnectPoint.gameObject);

        DeleteLeapStateEffet();
        // Removes only this component; OnDestroy then unregisters the connect point.
        Destroy(this);

        return true;
    }

    private void InitEffect(GameObject go)
    {
        // Kept in local space so the effect follows this object.
        go.transform.SetParent(transform, false);
        go.transform.rotation = GoBindingPost.transform.rotation;
        go.transform.localScale = Vector3.one;
        // bug #59450 【实验通用】【电表（直流）（Vlab）】虚拟实验-进行导线连接，效果界面在螺帽位置，并未在铜丝皮处，X 
        var pos = go.transform.parent.InverseTransformPoint(GoBindingPost.transform.position);
        pos.y += -0.0013f;
        go.transform.localPosition = pos;

        // Effects start hidden; CircuitLeapFeedBackState shows them.
        go.SetActive(false);
        
    }

    private void InitPlierEffect(GameObject go)
    {
        go.transform.SetParent(transform, false);
		go.transform.rotation = EyujiaBindingPost.transform.rotation;
        go.transform.localScale = Vector3.one;
        // Same placement as InitEffect but at EyujiaBindingPost and with no vertical shift.
        var pos = go.transform.parent.InverseTransformPoint(EyujiaBindingPost.transform.position);
        go.transform.localPosition = pos;

        go.SetActive(false);
    }

    private GameObject InitPlierGhost(GameObject go,string name)
    {
        // Works on the prefab asset passed in, merging every child mesh into one new mesh.
        MeshFilter[] filter = go.GetComponentsInChildren<MeshFilter>();
        GameObject pglobj = new GameObject(name);
        Transform pgtransform = pglobj.transform;
        CombineInstance[] combiness = new CombineInstance[filter.Length];
        for (int i = 0; i < filter.Length; i++)
        {
            combiness[i].mesh = filter[i].sharedMesh;
            // The new object still sits at the world origin with identity rotation and unit scale,
            // so this matrix is each part's localToWorld and the parts keep their layout.
            combiness[i].transform = pgtransform.worldToLocalMatrix * filter[i].transform.localToWorldMatrix;
        }
        Mesh combinsmesh = new Mesh();
        combinsmesh.name = "CombineMesh";
        combinsmesh.CombineMeshes(combiness);

        MeshFilter mf = pgtransform.gameObject.AddComponent<MeshFilter>();
        MeshRenderer mr = pgtransform.gameObject.AddComponent<MeshRenderer>();
        mr.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.BlendProbes;
        mr.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
        mr.receiveShadows = false;
        mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        mf.mesh = combinsmesh;
        mr.material = GhostMaterial;
        pgtransform.gameObject.layer = LayerMask.NameToLayer("LabObject");
        // Moved under this transform only after the mesh is built, then placed on
        // EyujiaBindingPost like the plier effect.
        pgtransform.SetParent(transform, false);
        pgtransform.rotation = EyujiaBindingPost.transform.rotation;
        pgtransform.localScale = Vector3.one;
        var pos = pgtransform.parent.InverseTransformPoint(EyujiaBindingPost.transform.position);
        pgtransform.localPosition = pos;
        pgtransform.gameObject.SetActive(false);
        return pgtransform.gameObject;
    }
    public static Material GhostMaterial
    {
        get
        {
            // Built once and reused. If the shader load throws, the error is logged, null is
            // returned, and the next read tries again.
            if (ghostMaterial == null)
            {
                try
                {
                    ghostMaterial = new Material(ResourceHelper.LoadShader("Effect/Xray"));
                    Color color = new Color(0.0901f, 0.0862f, 0.0862f, 1.0f);
                    ghostMaterial.SetColor("_RimColor", color);
                    ghostMaterial.SetFloat("_Intension", 1.0f);
                }
                catch (Exception ex)
                {
                    Debug.LogError(String.Format("GhostComponent Load GhostMaterial is null. Error = {0}", ex.Message));
                }
            }
            return ghostMaterial;
        }
    }
    public void SetLeapShowState(int input)
    {
        SLeapShowState = ParseLeap(input);
    }

    private LeapShowState ParseLeap(int input)
    {
        try
        {
            // A C# enum cast accepts any int. A value outside the named members is kept as is and,
            // not being Eyujia, selects the line effects.
            return (LeapShowState)input;
        }
        catch (Exception)
        {
            return LeapShowState.Normal;
        }
    }

    public void ShowLeapBingdingEffect(bool bShow)
    {
        if (GoBindingPost != null)
        {
            // The post shows only while both the caller's flag and IsShowWireColling are true.
            GoBindingPost.SetActive(bShow && IsShowWireColling);
        }
    }
	/// <summary>
    /// 导线接A点时，什么都不能做。
    /// </summary>
    public void SetLeapCanNotLink()
    {
        StartCoroutine(CanNotLinkLeap());
    }

    IEnumerator CanNotLinkLeap()
    {
        // Shows the can-not-link effect for 2 seconds, then resets to None.
        CircuitLeapFeedBackState(LeapFeedbackState.CanNotLink);

        yield return new WaitForSeconds(2);
        CircuitLeapFeedBackState(LeapFeedbackState.None);
    }

    /// <summary>
    /// 延时导线A端的闪烁
    /// </summary>
    IEnumerator HaveLinkLeap()
    {
        yield return new WaitForSeconds(0.2f);
        CircuitLeapFeedBackState(LeapFeedbackState.HaveLink);
    }
	
	public bool CheckLinkLineHead()
    {
        if (mConnectPoint != null)
        {
            return mConnectPoint.CheckLinkLineHead();
        }
		return false;
	}
    /// <summary>
    /// Visibility rules, each also needing IsConnectEnable: CanLink with no head → can-link or
    /// ghost; GuideLink → guide; JustLink with a head → just-link (line mode only); any other state
    /// with a head → have-link or plier. Example: None with a head attached → only have-link.
    /// </summary>
    public void CircuitLeapFeedBackState(LeapFeedbackState state)
    {
		mState = state;
		bool haveLink = CheckLinkLineHead();
        if (effectEnable)
        {
            // In Eyujia mode the plier effects are used instead of the line effects.
            if (SLeapShowState == LeapShowState.Eyujia)
            {
                effectPlierGhost.gameObject.SetActive((state == LeapFeedbackState.CanLink) && !haveLink && IsConnectEnable);
                effectPlierGuide.gameObject.SetActive(state == LeapFeedbackState.GuideLink && IsConnectEnable);
                effectPlier.gameObject.SetActive((state != LeapFeedbackState.JustLink && state != LeapFeedbackState.GuideLink) && (haveLink) && IsConnectEnable);
            }
            else
            {
                effectCanLink.gameObject.SetActive((state == LeapFeedbackState.CanLink) && !haveLink && IsConnectEnable);
                effectGuideLink.gameObject.SetActive(state == LeapFeedbackState.GuideLink && IsConnectEnable);
                effectJustLink.gameObject.SetActive(state == LeapFeedbackState.JustLink && (haveLink) && IsConnectEnable);
                effectHaveLink.gameObject.SetActive((state != LeapFeedbackState.JustLink && state != LeapFeedbackState.GuideLink) && (haveLink) && IsConnectEnable);
            }
            // Shown for CanNotLink whatever the show state or IsConnectEnable.
            effectCanNotLink.gameObject.SetActive(state == LeapFeedbackState.CanNotLink);
        }
	}

	/// <summary>
	/// 判断电流表是否要闪烁
	/// </summary>
	/// <param name="flag"></param>
	public void CircuitLeapSetCanLink(bool flag)
	{
		if (flag)
        {
			// HaveLink is never overridden here; otherwise flag true → CanLink, false → None.
			if (mState != LeapFeedbackState.HaveLink)
				CircuitLeapFeedBackState(LeapFeedbackState.CanLink);
		}
        else
        {
			if (mState != LeapFeedbackState.HaveLink)
				CircuitLeapFeedBackState(LeapFeedbackState.None);
		}
	}

	void DrawUnit(Vector3 pos, string Text)
	{
		Gizmos.DrawSphere(pos, 0.05f);
	}
	public bool SelfDestroy()
    {
		DeleteLeapStateEffet();
		// Leaves the connect point's GameObject in place, unlike Remove.
		Destroy(this);

		return true;
	}

    private void OnDestroy()
    {
        // Finds the connect point by its child name "ConnectPoint" rather than through
        // mConnectPoint.
        var connectpoint=FindUtility.FindChildGameObject(transform, "ConnectPoint");
        if (connectpoint != null)
        {
            DaoXianConnectPoint con = connectpoint.GetComponent<DaoXianConnectPoint>();
            if (con != null)
                LabObjectManager.jieXianZhuManager.Remove(con);
        }
    }

    private void FindNutAndBindingPost(Leap leap)
    {
        try
        {
            // An empty name means this GameObject itself is used.
            if (string.IsNullOrEmpty(leap.GoNut))
            {
                GoNut = gameObject;
            }
            else
            {
                GoNut = FindUtility.FindChild(transform, leap.GoNut).gameObject;
            }

            if (string.IsNullOrEmpty(leap.GoBindingPost))
            {
                GoBindingPost = gameObject;
            }
            else
            {
                if (setxian002)
                {
                    // If there is no grandparent, GoBindingPost keeps its previous value.
                    if (transform.parent.parent != null)
                    {
                        GoBindingPost = FindUtility.FindChild(transform.parent.parent, leap.GoBindingPost).gameObject;
                    }
                }
                else
                {
                    // A name that is not found makes .gameObject throw; the catch logs it and the
                    // lookups after it are skipped.
                    GoBindingPost = FindUtility.FindChild(transform, leap.GoBindingPost).gameObject;
                }
               
            }
            if (GoNut)
            {
                NutStartPos = GoNut.transform.localPosition;
                // Example: start Y 0.02 and lossy scale Y 2 → offset = 0.02 − 0.003 = 0.017.
                offset = NutStartPos.y - 0.0015f * transform.lossyScale.y;
            }

            Transform eyujia = FindUtility.FindChild(transform, EyujiaPath);
            // Without an Eyujia child, the plier effects are placed on the binding post.
            if (null == eyujia)
            {
                EyujiaBindingPost = GoBindingPost;
            }
            else
            {
                EyujiaBindingPost = eyujia.gameObject;
            }
            
        }
        catch (System.Exception ex)
        {
            Debug.LogError("设置导线接线柱脚本 [NDCircuitLeap]，找不到螺母或者铜丝的位置。 error = " + (ex.InnerException ?? ex).Message);
        }
    }

    public bool Init(DaoXianConnectPoint connectPoint, string xuanniu, string coiling, int type)
    {
        mConnectPoint = connectPoint;
        JieXianZhuMaterial theOne = LabObjectManager.jieXianZhuManager.Get(connectPoint.GetInstanceID());
        // Registers the connect point only if the manager has nothing under its instance id, so
        // repeated Init calls do not add duplicates.
        if (theOne == null)
        {
            LabObjectManager.jieXianZhuManager.Add(connectPoint);
        }
        connectPoint.mJieXianZhu = this;
        bool ret = true;
        // xuanniu names the nut and coiling the binding post. The setter then runs the lookups and
        // creates the effects, and Init always returns true.
        Leap = new Leap(xuanniu, coiling, true,false);

        return ret;
    }

    /// <summary>
    /// 获取从导线头延伸出的导线线尾
    /// </summary>
    /// <returns></returns>
    public List<int> GetConnectedDaoXianTou()
    {
        // Returns the connect point's own list, not a copy; null when there is no connect point.
        if (mConnectPoint != null)
            return mConnectPoint.mDaoXianTouList;

        return null;
    }
}

/// <summary>
/// 接线柱玩法的玩法参数
/// </summary>
public class Leap
{
	private string goNut;
	private string goBindingPost;
	private bool addToHaveLeapList;
    private bool isBig = false;
    private bool setPosition = false;
    public bool IsBig
    {
        get { return isBig; }
        set { isBig = value; }
    }
    public bool SetPosition
    {
        get { return setPosition; }
        set { setPosition = value; }
    }
    /// <summary>
    /// 螺帽名称
    /// </summary>
    public string GoNut
	{
		get { return goNut; }
		set { goNut = value; }
	}

	/// <summary>
	/// 绕铜丝接线柱名称
	/// </summary>
	public string GoBindingPost
	{
		get { return goBindingPost; }
		set { goBindingPost = value; }
	}

	/// <summary>
	/// 加入到已接线的导线头的字典中
	/// </summary>
	public bool AddToHaveLeapList
	{
		get { return addToHaveLeapList; }
		set { addToHaveLeapList = value; }
	}

	/// <summary>
	/// By default addToHaveLeapList is true and both setbig and set_xian are false.
	/// </summary>
	public Leap(string goNut, string goBindingPost, bool addToHaveLeapList = true,bool setbig=false,bool set_xian=false)
	{
		this.goNut = goNut;
		this.goBindingPost = goBindingPost;
		this.addToHaveLeapList = addToHaveLeapList;
         isBig = setbig;
        setPosition = set_xian;
	}
}
}
