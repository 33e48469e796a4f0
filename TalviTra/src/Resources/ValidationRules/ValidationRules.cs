/*
 * Validation rules for WPF bindings that test a value's ToString() text. Each rule treats a null
 * value as valid and returns a failure result with an error text when the text does not fit.
 * RegexValidationRule uses a pattern set on the rule, while the others use fixed checks.
 * RegexValidationRule and OnlyDigitsValidationRule also pass every value while running in a
 * designer.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace TalviTra.Resources.ValidationRules
{
    /// <summary>
    /// 正则表达式验证.
    /// </summary>
    public class RegexValidationRule : ValidationRule
    {
        /// <summary>
        /// Pattern and error text are set on the rule. StrRegex must be non-null whenever a
        /// non-null value is validated, because the Regex constructor rejects null.
        /// </summary>
        public string StrRegex { get; set; }
        public string StrErrorMsg { get; set; }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="cultureInfo">The culture info.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The default of IsInDesignModeProperty's metadata is true only inside a designer, so
            // there every value passes without running the pattern.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject)).DefaultValue)
            {
                return ValidationResult.ValidResult;
            }
            ValidationResult result = new ValidationResult(true, null);
            if (value != null)
            {
                // The pattern is compiled on each call, and IsMatch searches anywhere in the text,
                // so without ^ and $ a pattern like \d accepts "a1".
                Regex reg = new Regex(StrRegex);

                if (!reg.IsMatch(value?.ToString() ?? ""))
                {
                    result = new ValidationResult(false, StrErrorMsg);
                }
            }
            return result;
        }
    }
    /// <summary>
    /// 验证必须由六位字符组成（或为空）
    /// </summary>
    public class OnlySixLettersValidationRule : ValidationRule
    {
        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="cultureInfo">The culture info.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);
            if (value != null)
            {
                // Accepts exactly six characters of any kind other than a newline, or the empty
                // text: "12ab56" passes and "12345" fails.
                Regex reg = new Regex(@"^((.{6,6})|(.{0}))$");
                if (!reg.IsMatch(value?.ToString() ?? ""))
                {
                    result = new ValidationResult(false, "必须由六位数字组成！");
                }
            }
            return result;
        }
    }
    /// <summary>
    /// 验证必须由数字组成
    /// </summary>
    public class OnlyDigitsValidationRule : ValidationRule
    {
        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="cultureInfo">The culture info.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject)).DefaultValue)
            {
                return ValidationResult.ValidResult;
            }
            ValidationResult result = new ValidationResult(true, null);
            if (value != null)
            {
                // \d matches any Unicode decimal digit, and the star allows the empty text, so ""
                // passes while "12a" fails. $ also matches before a final newline, so "123"
                // followed by a newline passes.
                Regex reg = new Regex(@"^\d*$");
                if (!reg.IsMatch(value?.ToString() ?? ""))
                {
                    result = new ValidationResult(false, "必须是数字！");
                }
            }
            return result;
        }
    }

    /// <summary>
    /// 必须项验证
    /// </summary>
    public class RequiredValidationRule : ValidationRule
    {
        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="cultureInfo">The culture info.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);
            // A null value passes, so only a value whose ToString() is null or empty, such as "",
            // fails, and the failure carries an empty error text.
            if (value != null)
            {
                if (string.IsNullOrEmpty(value == null ? "" : value.ToString()))
                {
                    result = new ValidationResult(false, "");
                }
            }
            return result;
        }
    }
}
