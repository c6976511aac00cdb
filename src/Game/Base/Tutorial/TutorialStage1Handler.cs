/*
 * Defines tutorial stage 1 as a chain of six step handlers, each a nested class that reports its
 * own step number through StepNum. The private constructor links each step to the one after it and
 * stores the first as the entry point of the chain. Every ExecuteTutorial body in this stage is
 * empty, so running a step here changes nothing.
 */
namespace Game.Base.Tutorial
{
	public class TutorialStage1Handler : TutorialStageHandler
	{
		/// <summary>
		/// Private, so instances of this stage can only be created from code inside this class.
		/// </summary>
		private TutorialStage1Handler ()
		{
			// The steps are chained in order, so a request runs the step whose number it holds.
			TutorialStepHandler[] steps = { new Step1Handler (), new Step2Handler (), new Step3Handler (),
				new Step4Handler (), new Step5Handler (), new Step6Handler () };
			// Starting at 1 links step i-1 to step i, so five links join six steps and
			// Step6Handler gets no next handler.
			for (int i = 1; i < steps.Length; i++)
			{
				steps [i - 1].SetNextHandler (steps [i]);
			}
			// Stored in the inherited firstStepHandler, where the chain starts.
			firstStepHandler = steps [0];
		}

		/// <summary>
		/// Identifies this stage as stage 1 to the base handler.
		/// </summary>
		protected override int StageNum { get { return 1; } }

		private class Step1Handler : TutorialStepHandler
		{
			public Step1Handler ()
			{
			}

			protected override int StepNum { get { return 1; } }

			protected override void ExecuteTutorial ()
			{
			}
		}

		private class Step2Handler : TutorialStepHandler
		{
			public Step2Handler ()
			{
			}

			protected override int StepNum { get { return 2; } }

			protected override void ExecuteTutorial ()
			{
			}
		}

		private class Step3Handler : TutorialStepHandler
		{
			public Step3Handler ()
			{
			}

			protected override int StepNum { get { return 3; } }

			protected override void ExecuteTutorial ()
			{
			}
		}

		private class Step4Handler : TutorialStepHandler
		{
			public Step4Handler ()
			{
			}

			protected override int StepNum { get { return 4; } }

			protected override void ExecuteTutorial ()
			{
			}
		}

		private class Step5Handler : TutorialStepHandler
		{
			public Step5Handler ()
			{
			}

			protected override int StepNum { get { return 5; } }

			protected override void ExecuteTutorial ()
			{
			}
		}

		private class Step6Handler : TutorialStepHandler
		{
			public Step6Handler ()
			{
			}

			protected override int StepNum { get { return 6; } }

			protected override void ExecuteTutorial ()
			{
			}
		}

	}
}
