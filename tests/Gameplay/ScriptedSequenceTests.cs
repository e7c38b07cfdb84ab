/*
 * Builds a small scripted room out of GameObjects, with each action or condition as a component on
 * a child object, and runs it with RoomActivator. Add makes a child named after the component
 * type, and Var fills in a variable's name and value. Frames.RunUntil steps frames until a check
 * holds or its frame limit runs out.
 */
using SS;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Tests.Gameplay
{
    public class ScriptedSequenceTests
    {
        static T Add<T>(Transform parent) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.parent = parent;
            return go.AddComponent<T>();
        }

        static T Var<T>(Transform parent, string name, string value) where T : Component
        {
            var element = Add<T>(parent);
            if (element is Action_Var action) { action.Name = name; action.Value = value; }
            if (element is Condition_Var condition) { condition.Name = name; condition.Value = value; }
            return element;
        }

        // A room run on its own (RoomActivator) activates and lets the player in: the room's start
        // action runs, then each sequence runs its action once when its condition holds.
        [Fact]
        public void TheStartActionAndTheSequencesRunWhenTheirConditionsHold()
        {
            var room = new GameObject("room").AddComponent<Room>();
            var env = Add<Environment>(room.transform);
            // Sets alarm to on as the start action, which is the value raise's condition then
            // finds.
            Var<Action_Var>(env.transform, "alarm", "on");

            var raise = Add<Sequence>(env.transform);
            Var<Condition_Var>(raise.transform, "alarm", "on");
            // raise waits for alarm to be on and then, after a 0.5 s delay, sets door to open.
            var delayed = Add<Action_Delayed>(raise.transform);
            delayed.Delay = 0.5f;
            Var<Action_Var>(delayed.transform, "door", "open");

            var finish = Add<Sequence>(env.transform);
            var both = Add<Condition_And>(finish.transform);
            Var<Condition_Var>(both.transform, "door", "open");
            // NotEqual makes this condition hold while alarm is anything but off, so with alarm on
            // only the door holds finish back.
            Var<Condition_Var>(both.transform, "alarm", "off").Operator = Condition_Var.OperatorType.NotEqual;
            Var<Action_Var>(Add<Action_List>(finish.transform).transform, "done", "yes");

            room.gameObject.AddComponent<RoomActivator>();
            // A sequence's object goes inactive once it has fired, so raise turning inactive marks
            // that moment, and fired keeps the time of that frame.
            Frames.RunUntil(() => !raise.gameObject.activeSelf, 10);
            float fired = Time.time;
            Assert.Equal("on", env.GetVar("alarm"));
            Assert.Null(env.GetVar("door"));
            Assert.True(finish.gameObject.activeSelf);   // the door isn't open yet

            Frames.RunUntil(() => env.GetVar("done") != null, 60);
            Assert.Equal("yes", env.GetVar("done"));
            // done appears at least 0.5 s after raise fired, and finish's object is inactive once
            // it has run.
            Assert.True(Time.time - fired >= 0.5f);
            Assert.False(finish.gameObject.activeSelf);
            Object.DestroyImmediate(room.gameObject);
        }
    }
}
