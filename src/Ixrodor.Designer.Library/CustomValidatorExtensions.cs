using Ixrodor.Designer.Core;
using FluentValidation;

namespace Ixrodor.Designer.Library
{
    public static class CustomValidatorExtensions
    {
        public static IRuleBuilderOptions<T, FxValue?> MustBeInRange<T>(
            this IRuleBuilder<T, FxValue?> ruleBuilder, FxValue minValue, FxValue maxValue, string propertyName = null)
        {

            return ruleBuilder

                .Must(x => x >= minValue)
                .WithMessage(string.Format("'{0}' cannot be less than {1}", propertyName ?? "{PropertyName}",
                    minValue.ValidationDisplayFormula()))

                .Must(x => x <= maxValue)
                .WithMessage(string.Format("'{0}' cannot be more than {1}", propertyName ?? "{PropertyName}",
                    maxValue.ValidationDisplayFormula()));
        }

        public static IRuleBuilderOptions<T, FxValue> MustBeInRange<T>(
            this IRuleBuilder<T, FxValue> ruleBuilder, FxValue minValue, FxValue maxValue, string propertyName = null)
        {

            return ruleBuilder

                .Must(x => x >= minValue)
                .WithMessage(string.Format("'{0}' cannot be less than {1}", propertyName ?? "{PropertyName}",
                    minValue.ValidationDisplayFormula()))

                .Must(x => x <= maxValue)
                .WithMessage(string.Format("'{0}' cannot be more than {1}", propertyName ?? "{PropertyName}",
                    maxValue.ValidationDisplayFormula()));
        }

        public static IRuleBuilderOptions<T, FxValue?> MustBeInRangeAndNotEmpty<T>(
            this IRuleBuilder<T, FxValue?> ruleBuilder, FxValue minValue, FxValue maxValue, string propertyName = null)
        {

            return ruleBuilder

                .Must(x => !x.IsNullOrEmpty())
                .WithMessage(string.Format("'{0}' must not be empty", propertyName ?? "{PropertyName}"))


                .Must(x => x >= minValue)
                .WithMessage(string.Format("'{0}' cannot be less than {1}", propertyName ?? "{PropertyName}",
                    minValue.ValidationDisplayFormula()))

                .Must(x => x <= maxValue)
                .WithMessage(string.Format("'{0}' cannot be more than {1}", propertyName ?? "{PropertyName}",
                    maxValue.ValidationDisplayFormula()));
        }
    }
}
