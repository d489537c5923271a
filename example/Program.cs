// The host's part: names the Assets folder, builds a small lab scene from the library's components,
// steps the player loop and prints what the components did.
using System;
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;
using VLabGeneralAbility;

PlayerLoop.Init(args.Length > 0 ? args[0] : "Assets");

// The lab's run clock, from the container, at three times the normal speed.
var clock = DependencyInjection.Container.Resolve<IRunningStateControl>();
int clockCalls = 0;
clock.RegisterUpdateFunc(dt => clockCalls++);
clock.SpeedRate = 3;

// A parent with a locked child one metre to its right.
var parent = new GameObject("stand").AddComponent<LinkRelationParent>();
var child = new GameObject("clamp").AddComponent<LinkRelationChild>();
child.transform.position = new Vector3(1, 0, 0);
parent.BiuldLinkRelation(child);
child.SetLock(true);

// A millisecond timer.
var timers = new GameObject("timers").AddComponent<TimeCtrlManager>();
timers.AddTimer(0, 0, id => Console.WriteLine($"timer {id} fired at frame {Time.frameCount}"));

// A charge effect by its configured id, following the lab's scale, and a sound by its id.
ParticleSystem spark = ResourcesManager.Instance.LoadParticleSystem("ElectricCharge");
var sparkCtrl = spark.gameObject.AddComponent<ParticleSystemController>();
sparkCtrl.Init(spark.gameObject);
DependencyInjection.Container.Resolve<IGlobalSetting>().SetValue("SuoFangBiLi", 1.5f);
AudioManager.Instance.PlayAudioNoLoop("burnOut", 0.8f);

// Two hollow metal balls, one charged, their surfaces triggers on the LabObject layer.
BaseChargeComponent Ball(string name, float x, float charge)
{
    var ball = new GameObject(name);
    ball.transform.position = new Vector3(x, 0, 5);
    var surface = new GameObject("Surface");
    surface.transform.SetParent(ball.transform, false);
    surface.layer = LayerMask.NameToLayer("LabObject");
    surface.AddComponent<SphereCollider>().isTrigger = true;
    var component = ball.AddComponent<ConductorChargeComponent>();
    component.LabObjType = LabObjTypeDict.Instance.Get("KongXinJinShuQiu");
    component.Set_CTC_ChargeQuantity(component.AddChargeTriggerComponent("Surface"), charge);
    return component;
}
BaseChargeComponent charged = Ball("charged ball", 0, 6), neutral = Ball("neutral ball", 3, 0);

for (int frame = 0; frame < 10; frame++)
{
    parent.transform.Rotate(0, 9, 0);
    if (frame == 5) neutral.transform.position = new Vector3(0.9f, 0, 5);
    PlayerLoop.Step(0.02f);
}

Console.WriteLine($"run clock at speed {clock.SpeedRate}: {clockCalls} updates in {Time.frameCount} frames");
Console.WriteLine($"stand turned to {parent.transform.eulerAngles}; locked clamp now at {child.transform.position}");
Console.WriteLine($"{spark.name} scaled to {spark.transform.localScale}; material {ResourceHelper.Load<Material>("Material/Hologram").name} loaded by its logical path");
Console.WriteLine($"after touching, the balls hold {charged.GetChargeQuantity()} and {neutral.GetChargeQuantity()}");
foreach (AudioSource source in SoundResourcesAPI.GetInstance().sfxSources)
    Console.WriteLine($"sound effect {source.clip.name} playing: {source.isPlaying} at volume {source.volume}");
