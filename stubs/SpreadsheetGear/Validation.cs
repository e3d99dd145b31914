// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
// Data validation (pick lists) and "cell contains text" format conditions of a range: kept with the sheet
// and written to the file on save (Workbook.Io.cs).
using System.Collections.Generic;

namespace SpreadsheetGear
{
    public enum ValidationType { List }

    /// <summary>What a value outside the list does: Stop refuses it, Warning and Information only tell.</summary>
    public enum ValidationAlertStyle { Stop, Warning, Information }

    public enum ValidationOperator { Between }

    public enum FormatConditionType { TextString }

    public enum ContainsOperator { ContainsText }

    public interface IValidation
    {
        void Add(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, string formula1, string formula2);
        bool ShowError { get; set; }
    }

    public interface IFormatConditions
    {
        IFormatCondition Add(FormatConditionType type, ContainsOperator containsOperator, string text);
    }

    public interface IFormatCondition
    {
        IInterior Interior { get; }
    }

    /// <summary>One validation rule over some areas of a sheet.</summary>
    internal sealed class ValidationRule
    {
        public List<Area> Areas;
        public ValidationType Type;
        public ValidationAlertStyle AlertStyle;
        public ValidationOperator Operator;
        public string Formula1, Formula2;
        public bool ShowError = true;
    }

    /// <summary>The validation of a range: Add puts a new rule over the range in place of the ones there.</summary>
    internal sealed class RangeValidation : IValidation
    {
        private readonly Range range;
        public RangeValidation(Range range) { this.range = range; }

        private IEnumerable<ValidationRule> Rules()
        {
            foreach (ValidationRule rule in range.Sheet.Validations)
            {
                if (rule.Areas.Exists(a => range.Areas.Exists(b => a.Intersects(b)))) yield return rule;
            }
        }

        public void Add(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, string formula1, string formula2)
        {
            range.Sheet.Validations.RemoveAll(rule => rule.Areas.TrueForAll(a => range.Areas.Exists(b => b.Contains(a.Row, a.Column) && b.Contains(a.LastRow, a.LastColumn))));
            range.Sheet.Validations.Add(new ValidationRule { Areas = new List<Area>(range.Areas), Type = type, AlertStyle = alertStyle, Operator = validationOperator, Formula1 = formula1, Formula2 = formula2 });
        }

        public bool ShowError
        {
            get { foreach (ValidationRule rule in Rules()) return rule.ShowError; return true; }
            set { foreach (ValidationRule rule in Rules()) rule.ShowError = value; }
        }
    }

    /// <summary>A fill that applies to the cells of some areas holding a text.</summary>
    internal sealed class TextCondition : IFormatCondition, IInterior
    {
        public List<Area> Areas;
        public string Text;
        public Color? Fill;

        public IInterior Interior { get { return this; } }
        Color IInterior.Color { get { return Fill ?? Colors.White; } set { Fill = value; } }
    }

    internal sealed class RangeFormatConditions : IFormatConditions
    {
        private readonly Range range;
        public RangeFormatConditions(Range range) { this.range = range; }

        public IFormatCondition Add(FormatConditionType type, ContainsOperator containsOperator, string text)
        {
            TextCondition condition = new TextCondition { Areas = new List<Area>(range.Areas), Text = text ?? string.Empty };
            range.Sheet.TextConditions.Add(condition);
            return condition;
        }
    }
}
