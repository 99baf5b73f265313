/*
 * Validates a folder path typed by the user. A blank value is left to [Required]; with
 * MustPathBeRooted the path must start at a drive (C:\) or be a network share (\\server\share).
 */
namespace Brarozo.GenHealthCheck.UI.Framework
{
    using System.ComponentModel.DataAnnotations;
    using System.Text;
    using System.Text.RegularExpressions;

    using Brarozo.IfxLite;

    public class PathValidatorAttribute : ValidationAttribute
    {
        private static readonly Regex ROOTED_PATH_PATTERN = new Regex(@"^([A-Za-z]:\\|\\\\[^\\]+\\[^\\]+)", RegexOptions.Compiled);

        public bool MustPathBeRooted { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var path = value as string;
            if (string.IsNullOrWhiteSpace(path))
            {
                return ValidationResult.Success;
            }

            var errors = new StringBuilder();
            bool isValid = false;
            path.ValidatePath(errors, ref isValid);
            if (isValid && this.MustPathBeRooted && !ROOTED_PATH_PATTERN.IsMatch(path))
            {
                isValid = false;
                errors.AppendFormat(@"The path [{0}] must start with a drive such as C:\ or be a network share such as \\server\share.", path);
            }
            return isValid ? ValidationResult.Success : new ValidationResult(errors.ToString().Trim(), new[] { validationContext.MemberName });
        }
    }
}
