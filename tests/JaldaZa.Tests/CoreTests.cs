using System.Collections.Generic;
using CoreFramework;
using JaldaZa;
using UnityEngine;
using Xunit;

namespace JaldaZa.Tests
{
	public class CoreTests
	{
		private sealed class DrillFSM : FSMData
		{
			public enum Action { Input, Pose, Finish }
			public enum State { Inputting, Posing, Finished }

			public DrillFSM()
			{
				AddTransitionInfo(Action.Pose, State.Inputting, State.Posing);
				AddTransitionInfo(Action.Input, State.Posing, State.Inputting);
				AddTransitionInfo<Action, State>(Action.Finish, State.Inputting, State.Finished);
				AddTransitionInfo<Action, State>(Action.Finish, State.Posing, State.Finished);
			}
		}

		private sealed class EmptyGlobalDirector : GlobalDirector
		{
		}

		private sealed class ReadyProbe : GameBehaviour
		{
			public int m_initialised = 0;

			protected override void Initialise()
			{
				m_initialised++;
			}
		}

		[Fact]
		public void EnumStateMachineRunsBindingsAlongItsTransitions()
		{
			var log = new List<string>();
			var fsm = new FSM<DrillFSM>();
			fsm.AddStateBinding(DrillFSM.State.Inputting, () => log.Add("start input"), () => log.Add("update input"), () => log.Add("end input"));
			fsm.AddStateBinding(DrillFSM.State.Posing, () => log.Add("start pose"), null, null);
			fsm.AddStateBinding<DrillFSM.State>(DrillFSM.State.Finished, () => log.Add("start finished"));

			fsm.Start(DrillFSM.State.Inputting);
			fsm.Update();
			fsm.ExecuteAction(DrillFSM.Action.Input);
			fsm.ExecuteAction(DrillFSM.Action.Pose);
			fsm.Update();
			fsm.ExecuteAction(DrillFSM.Action.Finish);
			fsm.ExecuteAction(DrillFSM.Action.Pose);

			Assert.Equal(new[] { "start input", "update input", "end input", "start pose", "start finished" }, log);
		}

		[Fact]
		public void AnimatorEventBridgesReportStatesAndWaitForTheDirector()
		{
			EngineLoop.Reset();
			var animator = new GameObject("Animated").AddComponent<Animator>();
			var states = new List<int>();
			var subStates = new List<string>();
			var events = animator.GetBehaviours<StateEventsBehaviour>()[0];
			events.OnEnterState += hash => states.Add(hash);
			events.OnExitState += hash => states.Add(-hash);
			var fsm = new FSMAnimator();
			var entered = new List<string>();
			fsm.Initialise(animator);
			fsm.RegisterStateCallback("Idle", () => entered.Add("Idle"), () => entered.Add("update"), () => entered.Add("exit Idle"));
			fsm.ExecuteAction("Next");
			animator.Play("Idle");
			fsm.Update();
			animator.Play("Attract");
			var subState = animator.GetBehaviours<SubStateEventsBehaviour>()[0];
			subState.OnEnterSubState += name => subStates.Add("enter");
			subState.OnExitSubState += name => subStates.Add("exit");
			animator.Play("Attack.Swing");
			animator.Play("Idle");

			Assert.Equal(new[] { Animator.StringToHash("Idle"), -Animator.StringToHash("Idle"), Animator.StringToHash("Attract") }, states.GetRange(0, 3));
			Assert.Equal(new[] { "Idle", "update", "exit Idle", "Idle" }, entered);
			Assert.True(animator.IsTriggerSet("Next"));
			Assert.Equal(new[] { "enter", "exit" }, subStates);

			var probe = new GameObject("Probe").AddComponent<ReadyProbe>();
			EngineLoop.Step(0.1f);
			Assert.Equal(0, probe.m_initialised);
			new GameObject("Director").AddComponent<EmptyGlobalDirector>();
			Assert.Equal(1, probe.m_initialised);
		}
	}
}
