/*
 * Shows the licence text and keeps Next disabled until the user agrees. The agreement flag is
 * stored on the active install. The RTF text, and a PDF path when one exists, come from the
 * licence helper that the active install holds.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence
{
    public class Step_LicenceAgreement : StepBase, IStep_LicenceAgreement
    {
        public Step_LicenceAgreement(IGenHealthCheckModel model, IPhase parent)
            : base(SequenceItemIDs.STEP_LICENCE_AGREEMENT, model, "Licence Agreement", parent)
        {
        }

        #region UI properties

        public bool HasAgreedLicence
        {
            get { return Model.ActiveInstall.HasAgreedLicence; }
            // CanContinue follows the value, and the value is written through to the active
            // install.
            set
            {
                if (value)
                {
                    CanContinue = true;
                }
                else
                {
                    CanContinue = false;
                }
                Model.ActiveInstall.HasAgreedLicence = value;
            }
        }

        public string LicenceTextRTF { get; private set; }
        public string PathToLicenceAgreementPDF { get; private set; }
        public bool HasPdf { get; private set; }

        #endregion UI properties

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            SetInitialised();
            // Resets agreement every time the step is initialised, so a user returning to this
            // step must agree again.
            HasAgreedLicence = false;
            CanContinue = false;
            // Read once at initialisation; the PDF path stays null unless the helper reports a
            // PDF.
            LicenceTextRTF = Model.ActiveInstall.LicenceAgreementHelper.LicenceAgreementRtfText;
            HasPdf = Model.ActiveInstall.LicenceAgreementHelper.HasPdf;
            if (HasPdf)
            {
                PathToLicenceAgreementPDF = Model.ActiveInstall.LicenceAgreementHelper.LicenceAgreementPdfLocation;
            }
            InternalStatus = InternalStatus.NotStarted;
        }

        public override IEnumerable<IResult> ExecuteTheGoNextAction()
        {
            // Wrapped in a DelegateResult, so CanExecuteTheGoNextAction is checked when the result
            // runs, not when the sequence is built; if it is false, the step stays put.
            yield return new DelegateResult(() =>
                {
                    if (CanExecuteTheGoNextAction)
                    {
                        MoveToNextItemInCollection();
                    }
                });
        }

    }//eof class Step_LicenceAgreement
}
