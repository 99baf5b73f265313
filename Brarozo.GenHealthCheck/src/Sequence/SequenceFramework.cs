/*
 * The base classes the flavour's sequence is built from: the sequence that moves from step to
 * step, the sequence model that fills it with phases, and the phase and step bases with their
 * welcome, input and test-running kinds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;

using Caliburn.Micro;

using Brarozo.GenHealthCheck.SingleTests;

namespace Brarozo.GenHealthCheck.Sequence.Framework
{
    /// <summary>
    /// A step with tests passes through these statuses in order during its InitialiseItem.
    /// NotStarted is the default value until that first runs.
    /// </summary>
    public enum InternalStatus
    {
        NotStarted,
        InProgress,
        ChecksComplete,
    }

    /// <summary>
    /// A phase is initialised when it is entered, unless it says it already is, and a phase left
    /// with no steps is passed over. A step is initialised each time it becomes current.
    /// </summary>
    [Export(typeof(ISequence)), PartCreationPolicy(CreationPolicy.Shared)]
    public class SequenceManager : PropertyChangedBase, ISequence
    {
        [ImportingConstructor]
        public SequenceManager(IGenHealthCheckModel model)
        {
            Model = model;
            // Phases stays empty until the sequence model's InitialiseItem fills it.
            // MasterModel.LoadModels calls that before Start.
            Phases = new LinkedList<IPhase>();
        }

        public IGenHealthCheckModel Model { get; private set; }
        public LinkedList<IPhase> Phases { get; private set; }
        public IPhase CurrentPhase { get; private set; }
        public IStep CurrentStep { get; private set; }

        public void Start()
        {
            // With no phases, Phases.First is null and the loop never runs, so CurrentPhase and
            // CurrentStep stay null.
            MoveTo(Phases.First, 0);
        }

        public void MoveNext()
        {
            // This needs Start to have set CurrentPhase and CurrentStep. For the last of three
            // steps, IndexOf gives 2, so the next index is 3; that is not below Count, so MoveTo
            // goes on to the next phase at index 0.
            MoveTo(Phases.Find(CurrentPhase), CurrentPhase.Steps.IndexOf(CurrentStep) + 1);
        }

        void MoveTo(LinkedListNode<IPhase> node, int stepIndex)
        {
            // stepIndex goes back to 0 whenever the loop reaches a later phase, so each later
            // phase begins at its first step. If no later step exists, the loop ends with the
            // current step unchanged and no notification.
            for (; node != null; node = node.Next, stepIndex = 0)
            {
                var phase = node.Value;
                // A phase is initialised only when it is entered at index 0. Steps.Count is read
                // after that, so steps the phase adds while initialising are counted.
                if (stepIndex == 0 && !phase.IsInitialised)
                {
                    phase.InitialiseItem();
                }
                if (stepIndex < phase.Steps.Count)
                {
                    var step = phase.Steps[stepIndex];
                    // The step is initialised before it becomes current. If its InitialiseItem
                    // throws, CurrentPhase and CurrentStep keep their old values.
                    step.InitialiseItem();
                    CurrentPhase = phase;
                    CurrentStep = step;
                    // Only CurrentStep raises a change notification, not CurrentPhase. MasterModel
                    // passes this change on as its own CurrentStep.
                    NotifyOfPropertyChange(() => CurrentStep);
                    return;
                }
            }
        }

        public void GoNext()
        {
            var results = CurrentStep.ExecuteTheGoNextAction();
            // A step that returns null has nothing to run.
            if (results == null)
            {
                return;
            }
            Exception error = null;
            // The callback records the error. The check below only sees errors from results that
            // finish before BeginExecute returns, as a DelegateResult does.
            Coroutine.BeginExecute(results.GetEnumerator(), null, (s, e) => error = e.Error);
            if (error != null)
            {
                // A handler of a message the step published fails inside a reflection call.
                var cause = error is TargetInvocationException && error.InnerException != null ? error.InnerException : error;
                // The original exception is kept as the inner exception, and its message is
                // reused.
                throw new GenHealthCheckException(cause, cause.Message);
            }
        }
    }

    public abstract class SequenceModelBase : PropertyChangedBase, ISequenceModel
    {
        protected SequenceModelBase(string name, IGenHealthCheckModel model, ISequence sequence)
        {
            Name = name;
            Model = model;
            Sequence = sequence;
        }

        public string Name { get; private set; }
        public IGenHealthCheckModel Model { get; private set; }
        public ISequence Sequence { get; private set; }

        public IEnumerable<ISingleTest> AllTests
        {
            // A new list is built on every read, in phase, step and test order. Steps that are not
            // StepBase_WithTests add nothing, and a step that has not been initialised yet has no
            // tests.
            get { return Sequence.Phases.SelectMany(p => p.Steps).OfType<StepBase_WithTests>().SelectMany(s => s.Tests).ToList(); }
        }

        public abstract void InitialiseItem();
    }

    public abstract class PhaseBase : IPhase
    {
        protected readonly ILog _log;

        protected PhaseBase(string id, ISequence parent, string name)
        {
            // The log is named after the concrete derived type, not after PhaseBase.
            _log = LogManager.GetLog(GetType());
            Key = id;
            Parent = parent;
            Name = name;
            Steps = new List<IStep>();
        }

        public string Key { get; private set; }
        public string Name { get; private set; }
        public ISequence Parent { get; private set; }
        public IGenHealthCheckModel Model { get { return Parent.Model; } }
        public List<IStep> Steps { get; private set; }
        public bool IsInitialised { get; protected set; }

        public abstract void InitialiseItem();
    }

    public abstract class StepBase : PropertyChangedBase, IStep
    {
        public const string NEXT_BUTTON = "Next";
        public const string INSTALL_BUTTON = "Install";

        protected readonly ILog _log;
        bool _canContinue;
        /// <summary>
        /// Only derived classes can change the label, for example to INSTALL_BUTTON.
        /// </summary>
        string _nextStepLabel = NEXT_BUTTON;
        InternalStatus _internalStatus;

        protected StepBase(string id, IGenHealthCheckModel model, string name, IPhase parent)
        {
            _log = LogManager.GetLog(GetType());
            Key = id;
            Model = model;
            Name = name;
            ParentPhase = parent;
        }

        public string Key { get; private set; }
        public string Name { get; private set; }
        public IGenHealthCheckModel Model { get; private set; }
        public IPhase ParentPhase { get; private set; }
        public bool IsInitialised { get; private set; }

        /// <summary>The shared event aggregator of the application.</summary>
        public IEventAggregator EventAggregator { get { return IoC.Get<IEventAggregator>(); } }

        public bool CanContinue
        {
            get { return _canContinue; }
            // The notification is raised even when the value does not change.
            set
            {
                _canContinue = value;
                NotifyOfPropertyChange(() => CanContinue);
            }
        }

        public string NextStepLabel
        {
            get { return _nextStepLabel; }
            protected set
            {
                _nextStepLabel = value;
                NotifyOfPropertyChange(() => NextStepLabel);
            }
        }

        public InternalStatus InternalStatus
        {
            get { return _internalStatus; }
            protected set
            {
                _internalStatus = value;
                NotifyOfPropertyChange(() => InternalStatus);
            }
        }

        /// <summary>
        /// By default this follows CanContinue. DefaultExecuteTheGoNextAction checks it when the
        /// result runs, not when the action is requested.
        /// </summary>
        public virtual bool CanExecuteTheGoNextAction { get { return CanContinue; } }

        protected void SetInitialised()
        {
            IsInitialised = true;
        }

        public abstract void InitialiseItem();

        public abstract IEnumerable<IResult> ExecuteTheGoNextAction();

        /// <summary>
        /// Moves on when the step allows it, checked when the result runs.
        /// </summary>
        protected IEnumerable<IResult> DefaultExecuteTheGoNextAction()
        {
            // This is an iterator, so nothing happens until GoNext runs the returned results
            // through Coroutine.
            yield return new DelegateResult(() =>
            {
                if (CanExecuteTheGoNextAction)
                {
                    // MoveNext initialises the next step, so that step's checks run inside this
                    // result.
                    MoveToNextItemInCollection();
                }
            });
        }

        protected void MoveToNextItemInCollection()
        {
            // ParentPhase.Parent must be the sequence that holds this phase, or the wrong sequence
            // moves on.
            ParentPhase.Parent.MoveNext();
        }
    }

    public abstract class StepBase_Welcome : StepBase
    {
        string _welcomeMessage1;

        protected StepBase_Welcome(string id, IGenHealthCheckModel model, string name, IPhase parent)
            : base(id, model, name, parent)
        {
        }

        public string WelcomeMessage1
        {
            get { return _welcomeMessage1; }
            protected set
            {
                _welcomeMessage1 = value;
                NotifyOfPropertyChange(() => WelcomeMessage1);
            }
        }

        public bool ShouldRunHealthCheckOnly { get { return Model.ActiveInstall.ShouldRunHealthCheckOnly; } }

        public override void InitialiseItem()
        {
            // CanContinue is not set here. It stays false unless something else sets it, and the
            // default Next action then does not move.
            SetInitialised();
        }

        public override IEnumerable<IResult> ExecuteTheGoNextAction()
        {
            return DefaultExecuteTheGoNextAction();
        }
    }

    public abstract class StepBase_InputFields : StepBase
    {
        protected StepBase_InputFields(string id, IGenHealthCheckModel model, string name, IPhase parent)
            : base(id, model, name, parent)
        {
        }

        /// <summary>Set by the screen from its validation; Next follows it.</summary>
        public bool HasValidSettings
        {
            // This is the same value as CanContinue under another name. Setting it raises a change
            // for CanContinue, not for HasValidSettings.
            get { return CanContinue; }
            set { CanContinue = value; }
        }
    }

    /// <summary>
    /// A step that builds its tests and runs them each time it becomes current. A failed test
    /// whose action on error is Abort keeps Next disabled.
    /// </summary>
    public abstract class StepBase_WithTests : StepBase
    {
        protected StepBase_WithTests(string id, IGenHealthCheckModel model, string name, IPhase parent)
            : base(id, model, name, parent)
        {
            Tests = new List<ISingleTest>();
        }

        public List<ISingleTest> Tests { get; private set; }
        public TestFrwx TestFrwx { get { return Model.TestFrwx; } }

        public abstract void InitialiseTests();

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", GetType(), Key);
            SetInitialised();
            InternalStatus = InternalStatus.InProgress;
            // The list is cleared first, so entering the step again does not add a second copy of
            // its tests.
            Tests.Clear();
            InitialiseTests();
            foreach (var test in Tests)
            {
                // The tests run one after another on the calling thread, in list order. An
                // exception from a test leaves InitialiseItem with the status still InProgress.
                test.CurrentTestRun.Execute();
            }
            // Take one passing test and one failing test whose ActionOnError is not Abort:
            // CanContinue is true. A single failure with Abort makes it false. A step with no
            // tests can continue.
            CanContinue = !Tests.Any(t => t.CurrentTestRun.Status == TestStatus.Fail && t.ActionOnError == ActionOnError.Abort);
            // ChecksComplete is set whether or not the tests passed.
            InternalStatus = InternalStatus.ChecksComplete;
        }

        public override IEnumerable<IResult> ExecuteTheGoNextAction()
        {
            return DefaultExecuteTheGoNextAction();
        }
    }
}
