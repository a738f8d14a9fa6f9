/*
 * Tests three engine-side components by stepping the engine loop by hand. They are the arrow-key
 * wheel controller with its motion amount material property, the focus puller that drives depth of
 * field, and the material factory's per-shader cache. Each test builds its own objects.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.PostProcessing.Utilities;
using Xunit;

namespace JaldaZa.Tests
{
	public class EngineJobsTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so the loop is reset before each one.
		/// </summary>
		public EngineJobsTests() { EngineLoop.Reset(); }

		[Fact]
		public void WheelSpinsWithArrowKeysAndSetsMotionAmount()
		{
			var go = new GameObject("Wheel");
			var body = go.AddComponent<Rigidbody>();
			var renderer = go.AddComponent<Renderer>();
			var wheel = go.AddComponent<ExampleWheelController>();
			wheel.acceleration = 50f;
			wheel.motionVectorRenderer = renderer;
			int id = Shader.PropertyToID("_MotionAmount");

			Input.SetKey(KeyCode.UpArrow, true);
			EngineLoop.Step(0.1f);
			// One 0.1 s step at acceleration 50 gives an angular velocity of -5 on x.
			Assert.Equal(-5f, body.angularVelocity.x, 3);
			Assert.Equal(0.05f, renderer.material.GetFloat(id), 4);
			for (int i = 0; i < 30; i++) EngineLoop.Step(0.1f);
			// After 31 steps the speed stops at a magnitude of 100 instead of reaching 155.
			Assert.Equal(100f, body.angularVelocity.magnitude, 3);
			Assert.Equal(0.25f, renderer.material.GetFloat(id), 4);

			Input.SetKey(KeyCode.UpArrow, false);
			Input.SetKey(KeyCode.DownArrow, true);
			for (int i = 0; i < 21; i++) EngineLoop.Step(0.1f);
			// From -100 on x, 21 steps of +5 reverse it to +5.
			Assert.Equal(5f, body.angularVelocity.x, 3);
			Assert.Equal(-0.05f, renderer.material.GetFloat(id), 4);
		}

		[Fact]
		public void FocusPullerMovesFocusTowardTargetDepthAlongForward()
		{
			var camera = new GameObject("Camera");
			// Turned 90 degrees about y, the camera looks along +x, so the target at (4, 3, 0)
			// lies 4 ahead; its y of 3 is not counted.
			camera.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			var puller = camera.AddComponent<FocusPuller>();
			var controller = camera.GetComponent<PostProcessingController>();
			controller.depthOfField.focusDistance = 1f;
			puller.target = new GameObject("Target").transform;
			puller.target.position = new Vector3(4f, 3f, 0f);

			EngineLoop.Step(0.02f);
			float first = controller.depthOfField.focusDistance;
			Assert.InRange(first, 1.01f, 4f);
			for (int i = 0; i < 200; i++) EngineLoop.Step(0.02f);
			Assert.Equal(4f, controller.depthOfField.focusDistance, 2);
			puller.offset = 1.5f;
			for (int i = 0; i < 200; i++) EngineLoop.Step(0.02f);
			// The offset is added to the depth: 4 + 1.5.
			Assert.Equal(5.5f, controller.depthOfField.focusDistance, 2);

			puller.speed = 0f;
			// A zero speed is raised to a floor of 0.01.
			Assert.Equal(0.01f, puller.speed);
		}

		[Fact]
		public void MaterialFactoryCachesPerShaderAndDisposeDestroys()
		{
			var factory = new MaterialFactory();
			Material bloom = factory.Get("Hidden/Post FX/Bloom");
			Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
			Assert.Equal("PostFX - Bloom", bloom.name);
			Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Fog"));

			factory.Dispose();
			EngineLoop.Step(0f);
			// Destruction takes effect only after a loop step, and Unity's equality then reports
			// the destroyed material as null.
			Assert.True(bloom == null);
			// After Dispose the cache no longer holds the old material, so the same shader gets a
			// new one.
			Material again = factory.Get("Hidden/Post FX/Bloom");
			Assert.NotSame(bloom, again);
			Assert.True(again != null);
		}
	}
}
