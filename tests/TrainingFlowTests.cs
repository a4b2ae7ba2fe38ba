/*
 * These tests cover SequenceManager. It plays each stage's sequences one after another, moves to
 * the next stage when a stage is complete, and completes the running stage when BackQuote and P
 * are pressed. A second scene sets the static StartFromAssessStage flag and checks that the run
 * starts at an assess stage meant for another platform, finishes it and goes on to the next stage.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.Platforms;
using WelmeLin.Sequences;
using Xunit;
using static WelmeLin.Tests.SceneHelper;

namespace WelmeLin.Tests
{
    public class TrainingFlowTests
    {
        [Fact]
        public void ManagerPlaysStageSequencesInOrderThenTheNextStageAndSkipsOnBackquoteP()
        {
            New(Platform.VR);
            Sequence first = null, second = null;
            Stage one = null, two = null;
            Host.Load(() =>
            {
                Players();
                var root = Obj("Stages");
                one = Add<Stage>("Stage 1", root, "_name", "One", "Platform", Platform.All);
                first = Add<Sequence>("A", one.gameObject, "_name", "A");
                // Timing: A's wait has a 0.5 s delay and lasts 1 s, so A is still active at 1.3 s
                // and complete by 1.7 s, with B active. B's 1 s wait ends by 2.8 s, which
                // completes stage one and starts stage two.
                Add<WaitDuration>("wait", first.gameObject, "_seconds", 1f, "Delay", 0.5f);
                second = Add<Sequence>("B", one.gameObject, "_name", "B");
                Add<WaitDuration>("wait", second.gameObject, "_seconds", 1f);
                two = Add<Stage>("Stage 2", root, "_name", "Two", "Platform", Platform.All);
                var third = Add<Sequence>("C", two.gameObject, "_name", "C");
                // The hold does not end by itself, so stage two is still incomplete after 5 s
                // until the skip keys are pressed.
                Add<Wait>("hold", third.gameObject);
                Add<MoveCamera>("move", third.gameObject, "_cameraDuration", 10f);
                root.Add<SequenceManager>("Stages", new List<Stage> { one, two });
            });

            Host.Run(1.3f);
            Assert.True(first.IsActive);
            Assert.False(second.IsActive);
            Host.Run(0.4f);
            Assert.True(first.IsComplete);
            Assert.True(second.IsActive);
            Assert.False(two.IsActive);
            Host.Run(1.1f);
            Assert.True(one.IsComplete);
            Assert.True(two.IsActive);

            Host.Run(5f);
            Assert.False(two.IsComplete);
            Input.Press(KeyCode.BackQuote);
            Input.Press(KeyCode.P);
            Host.Frame();
            Assert.True(two.IsComplete);
            // The skip, which cuts short the 10 s camera move, must log no errors.
            Assert.Empty(Host.Errors);

            // Started from an assess stage of another platform, the run still goes on to the next stage.
            New(Platform.PC);
            // The flag is static. It is reset after the first frame, so it does not stay set for
            // SequenceManager scenes built later.
            SequenceManager.StartFromAssessStage = true;
            Stage assess = null, after = null;
            Host.Load(() =>
            {
                var root = Obj("Stages");
                var intro = Add<Stage>("Intro", root, "_name", "Intro", "Platform", Platform.All);
                Add<Wait>("hold", Add<Sequence>("I", intro.gameObject, "_name", "I").gameObject);
                // The assess stage is VR-only while the platform is PC. Its 0.2 s wait has
                // finished by 0.5 s, at which point After is active and the held Intro was never
                // needed.
                assess = Add<Stage>("Assess", root, "_name", "Assess", "Platform", Platform.VR);
                Add<WaitDuration>("wait", Add<Sequence>("D", assess.gameObject, "_name", "D").gameObject, "_seconds", 0.2f);
                after = Add<Stage>("After", root, "_name", "After", "Platform", Platform.All);
                Add<Wait>("hold", Add<Sequence>("E", after.gameObject, "_name", "E").gameObject);
                root.Add<SequenceManager>("Stages", new List<Stage> { intro, assess, after }, "AssessStage", assess);
            });
            Host.Frame();
            SequenceManager.StartFromAssessStage = false;
            Host.Run(0.5f);
            Assert.True(assess.IsComplete);
            Assert.True(after.IsActive);
        }
    }
}
