using System;
using System.Collections.Generic;
using Input;
using UnityEngine;
using Xunit;
using Layer = Input.Layer;

namespace Game.Tests
{
    /// <summary>
    /// The input manager on the engine stand-in: buttons go to the callbacks bound for the current
    /// input layer, the movement axes to the movement listeners.
    /// </summary>
    [Collection("Engine")]
    public class InputTests
    {
        /// <summary>A started scene with an UpdateManager and the input manager.</summary>
        static void NewScene()
        {
            TestBed.NewScene();
            new GameObject("Updates").AddComponent<Core.UpdateManager>();
            new GameObject("Input").AddComponent<Manager>();
            // One frame lets the new components start before the test binds or sets input.
            Engine.Frame();
        }

        [Fact]
        public void ButtonOnTheEngineReachesTheBoundCallbackAsPressHoldAndRelease()
        {
            NewScene();
            var actions = new List<InputAction>();
            Manager.Bind("Attack", actions.Add, Layer.Game);
            Engine.SetButton("Attack", true);
            // Two held frames give Pressed on the first and Hold on the second.
            Engine.Frame();
            Engine.Frame();
            Engine.SetButton("Attack", false);
            // After the release, a further frame must add nothing, since exactly three actions are
            // expected.
            Engine.Frame();
            Engine.Frame();
            Assert.Equal(new[] { InputAction.Pressed, InputAction.Hold, InputAction.Released }, actions);
        }

        /// <summary>
        /// Layers combine as flags. Map current and Game bound does not fire. Map|Chest current and
        /// Chest bound fires once.
        /// </summary>
        [Theory]
        [InlineData(Layer.Map, Layer.Game, false)]
        [InlineData(Layer.Map | Layer.Chest, Layer.Chest, true)]
        public void OnlyCallbacksBoundForTheCurrentLayerFire(Layer current, Layer bound, bool fires)
        {
            NewScene();
            int calls = 0;
            Manager.Bind("MenuAccept", a => calls++, bound);
            Manager.CurrentLayer = current;
            Engine.SetButton("MenuAccept", true);
            Engine.Frame();
            Assert.Equal(fires ? 1 : 0, calls);
        }

        /// <summary>
        /// Each axis becomes a whole step, with the vertical sign flipped. For example, 0.3,0.3
        /// gives (1,-1) and -1,-0.5 gives (-1,1). Zero input still makes one call, with a zero
        /// vector.
        /// </summary>
        [Theory]
        [InlineData(0.3f, 0.3f, 1f, -1f)]
        [InlineData(-1f, -0.5f, -1f, 1f)]
        [InlineData(0f, 0f, 0f, 0f)]
        public void MovementListenersGetTheAxesAsUnitStepsWithYInverted(float h, float v, float x, float y)
        {
            NewScene();
            var moves = new List<Vector2>();
            Manager.BindMovement((direction, strength) => moves.Add(direction));
            // The listener bound to Map does not fire under the default layer, so only one
            // direction is recorded.
            Manager.BindMovement((direction, strength) => moves.Add(direction), Layer.Map);
            Engine.SetAxis("Horizontal", h);
            Engine.SetAxis("Vertical", v);
            Engine.Frame();
            Assert.Equal(new[] { new Vector2(x, y) }, moves);
        }

        [Fact]
        public void UnbindRemovesOneBindingAtATime()
        {
            NewScene();
            int calls = 0;
            InputCallback callback = a => calls++;
            Manager.Bind("Pause", callback);
            Manager.Bind("Pause", callback);
            // The callback is bound twice and unbound once, so one binding remains and a press
            // calls it once.
            Manager.Unbind("Pause", callback);
            Engine.SetButton("Pause", true);
            Engine.Frame();
            Assert.Equal(1, calls);

            Manager.Unbind("Pause", callback);
            MovementInputCallback mover = (d, s) => calls++;
            Manager.BindMovement(mover);
            Manager.UnbindMovement(mover);
            // The button is still held, so a remaining Pause binding would count a Hold here. The
            // count stays at 1 because both bindings and the movement listener are gone.
            Engine.Frame();
            Assert.Equal(1, calls);
        }

        [Fact]
        public void BindingFailsWithoutAManagerOrWithBadArguments()
        {
            TestBed.NewScene();
            // With no Manager in the scene, Bind throws InvalidOperationException rather than
            // storing the binding.
            Assert.Throws<InvalidOperationException>(() => Manager.Bind("Attack", a => { }));
            NewScene();
            Assert.Throws<ArgumentException>(() => Manager.Bind("", a => { }));
            Assert.Throws<ArgumentNullException>(() => Manager.Bind("Attack", null));
            Assert.Throws<ArgumentNullException>(() => Manager.BindMovement(null));
        }
    }
}
