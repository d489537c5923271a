// The host's part: names the Assets folder, builds a small lab scene from the library's components,
// steps the player loop and prints what the components did.
using System;
using Autofac;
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

for (int frame = 0; frame < 10; frame++)
{
    parent.transform.Rotate(0, 9, 0);
    PlayerLoop.Step(0.02f);
}

Console.WriteLine($"run clock at speed {clock.SpeedRate}: {clockCalls} updates in {Time.frameCount} frames");
Console.WriteLine($"stand turned to {parent.transform.eulerAngles}; locked clamp now at {child.transform.position}");
