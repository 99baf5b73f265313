/*
 * The wizard's sequence as its steps and screens see it: phases holding steps, the ids they are
 * known by, the step kinds the screens bind to, and the message a step sends to the application.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Caliburn.Micro;

using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence
{
    /// <summary>
    /// Each id is a string equal to its own name, so the screens can switch on it.
    /// </summary>
    public static class SequenceItemIDs
    {
        public const string PHASE_WELCOME = "PHASE_WELCOME";
        public const string PHASE_INITIAL_SCAN = "PHASE_INITIAL_SCAN";
        public const string PHASE_OPERATING_SYSTEM_VALIDATION = "PHASE_OPERATING_SYSTEM_VALIDATION";
        public const string PHASE_PC_ENVIRONMENT_SCAN = "PHASE_PC_ENVIRONMENT_SCAN";
        public const string PHASE_INSTALL_SPECIFIC_SCAN = "PHASE_INSTALL_SPECIFIC_SCAN";
        public const string PHASE_RUN_INSTALLER = "PHASE_RUN_INSTALLER";

        public const string STEP_WELCOME = "STEP_WELCOME";
        public const string STEP_INITIAL_SCAN = "STEP_INITIAL_SCAN";
        public const string STEP_OPERATING_SYSTEM_VALIDATION = "STEP_OPERATING_SYSTEM_VALIDATION";
        public const string STEP_SCAN_PC_ENVIRONMENT = "STEP_SCAN_PC_ENVIRONMENT";
        public const string STEP_LICENCE_AGREEMENT = "STEP_LICENCE_AGREEMENT";
        public const string STEP_CUSTOMER_DETAILS = "STEP_CUSTOMER_DETAILS";
        public const string STEP_INSTALL_DIRECTORY = "STEP_INSTALL_DIRECTORY";
        public const string STEP_INSTALL_SPECIFIC_SCAN = "STEP_INSTALL_SPECIFIC_SCAN";
        public const string STEP_FINAL_SUMMARY = "STEP_FINAL_SUMMARY";
        public const string STEP_RUN_INSTALLER = "STEP_RUN_INSTALLER";
    }

    public interface ISequence : INotifyPropertyChanged
    {
        IGenHealthCheckModel Model { get; }
        LinkedList<IPhase> Phases { get; }
        IPhase CurrentPhase { get; }
        IStep CurrentStep { get; }
        /// <summary>Moves to the first step of the first phase that has one.</summary>
        void Start();
        /// <summary>Moves to the step after the current one, entering later phases as needed.</summary>
        void MoveNext();
        /// <summary>Runs the current step's Next action; a failure in it throws.</summary>
        void GoNext();
    }

    public interface ISequenceModel : INotifyPropertyChanged
    {
        ISequence Sequence { get; }
        /// <summary>Every test of every step with tests, in sequence order.</summary>
        IEnumerable<ISingleTest> AllTests { get; }
        /// <summary>Adds the phases to the sequence.</summary>
        void InitialiseItem();
    }

    public interface IPhase
    {
        string Key { get; }
        string Name { get; }
        ISequence Parent { get; }
        IGenHealthCheckModel Model { get; }
        List<IStep> Steps { get; }
        bool IsInitialised { get; }
        void InitialiseItem();
    }

    public interface IStep : INotifyPropertyChanged
    {
        string Key { get; }
        string Name { get; }
        IGenHealthCheckModel Model { get; }
        IPhase ParentPhase { get; }
        bool CanContinue { get; }
        string NextStepLabel { get; }
        InternalStatus InternalStatus { get; }
        void InitialiseItem();
        IEnumerable<IResult> ExecuteTheGoNextAction();
    }

    public interface IStep_CustomerDetails : IStep
    {
        bool HasValidCustomerDetails { get; set; }
    }

    public interface IStep_FinalSummary : IStep
    {
        string ActionSummaryText { get; }
    }

    public interface IStep_LicenceAgreement : IStep
    {
        bool HasAgreedLicence { get; set; }
        string LicenceTextRTF { get; }
    }

    public interface IStep_NewInstallDirectory : IStep
    {
        bool HasValidSettings { get; set; }
    }

    public interface IStep_OperatingSystemValidation : IStep
    {
        bool HasAgreedOperatingSystemWarning { get; set; }
        string OperatingSystemRequirementURL { get; }
        string MessageLine1 { get; }
        string MessageLine2 { get; }
        string MessageLine3 { get; }
    }
}

namespace Brarozo.GenHealthCheck
{
    public enum AppUIAction
    {
        RunInstallerWithConfig,
        RecheckNavStatus,
    }

    /// <summary>
    /// A request from a step or a screen to the application, sent on the shared event aggregator.
    /// </summary>
    public class AppUIActionMsg
    {
        AppUIActionMsg(AppUIAction action, object sender)
        {
            Action = action;
            Sender = sender;
        }

        public AppUIAction Action { get; private set; }
        public object Sender { get; private set; }

        public static AppUIActionMsg SendRunInstallerWithConfigMessage(object sender)
        {
            return new AppUIActionMsg(AppUIAction.RunInstallerWithConfig, sender);
        }

        public static AppUIActionMsg SendRecheckNavStatusMessage(object sender)
        {
            return new AppUIActionMsg(AppUIAction.RecheckNavStatus, sender);
        }
    }
}
