using FluentValidation.Results;

namespace Ixrodor.Designer.Library {
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Ixrodor.Designer.Core;
  using Ixrodor.Designer.Data;
  using Ixrodor.Designer.Math3D;
  using Ixrodor.Exchange.Core;

  public static class Extensions {
    public static Dictionary<string,string> GroupByProperty(this IEnumerable<ValidationFailure> failures) {
      return failures
        .GroupBy(error => error.PropertyName)
        .ToDictionary(
          group => group.Key,
          group => string.Join(Environment.NewLine, group.Select(error => error.ErrorMessage))
        );
    }
    public static ValueSet3<double>? Scale(this ValueSet3<double>? vector, double factor) {
      if (!vector.HasValue) {
        return null;
      }
      return vector.Value.Scale(factor);
    }
    public static ValueSet3<double> Scale(this ValueSet3<double> vector, double factor) {
      return new ValueSet3<double>(vector.x?.Multiply(factor), vector.y?.Multiply(factor), vector.z?.Multiply(factor));
    }
    public static bool HasLadderType(this LadderTypes? thisType, LadderTypes? ladderType) {
      if (!thisType.HasValue || !ladderType.HasValue) {
        return false;
      }
      if ((ladderType == LadderTypes.None) || !ladderType.Value.HasFlag(LadderTypes.Either)) {
        return (!thisType.Value.HasFlag(LadderTypes.Either));
      }
      return thisType == ladderType || thisType.HasFlag(ladderType);
    }
  }
}
