/*
 * A step screen whose input fields carry DataAnnotations validation attributes: HasErrors tells
 * whether any of them fails, and IDataErrorInfo gives each bound field's messages to the view.
 */
namespace Brarozo.GenHealthCheck.UI.Framework
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    using Brarozo.GenHealthCheck.Sequence;

    /// <summary>
    /// T is the derived screen itself, so the indexer looks up properties on the concrete type
    /// where the validation attributes are declared.
    /// </summary>
    public abstract class ValidatingSingleStepViewModel<T> : SingleStepViewModelBase, IDataErrorInfo
        where T : ValidatingSingleStepViewModel<T>
    {
        protected ValidatingSingleStepViewModel(IStep step) : base(step)
        {
        }

        public bool HasErrors
        {
            get
            {
                // Passing true checks every validation attribute on every property, not only
                // Required, so any failing field makes HasErrors true.
                return !Validator.TryValidateObject(this, new ValidationContext(this), null, true);
            }
        }

        public string Error
        {
            get
            {
                // Null means no object-level message; WPF shows errors per bound field through the
                // indexer below.
                return null;
            }
        }

        public string this[string columnName]
        {
            get
            {
                var property = typeof(T).GetProperty(columnName);
                if (property == null)
                {
                    // A name with no public property on T yields null, which WPF treats as no
                    // error.
                    return null;
                }
                var results = new List<ValidationResult>();
                Validator.TryValidateProperty(property.GetValue(this), new ValidationContext(this) { MemberName = columnName }, results);
                // Several failing attributes on one field are joined one per line; for an empty
                // company name this returns just its Required message.
                return results.Count == 0 ? null : string.Join(Environment.NewLine, results.Select(r => r.ErrorMessage));
            }
        }
    }
}
