using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
  /// <summary>
  /// Collects results for display and logs their messages according to LogLevels. Each distinct
  /// message text is stored once.
  /// </summary>
  public class ResultNotifications
  {
    #region Validation Messages
    public List<Result> Items { get; set; } = new List<Result>();
    /// <summary>
    /// Successes are not logged unless LogLevels.Success is added.
    /// </summary>
    public LogLevels LogLevels { get; set; } = LogLevels.Warning | LogLevels.Error | LogLevels.Fatal;

    public List<Result> Warnings {
      get {
        // A result holding both warnings and errors appears in both Warnings and Errors.
        return GetItems().Where(x => x.HasWarnings).ToList();
      }
    }

    public List<Result> Errors {
      get {
        return GetItems().Where(x => x.HasErrors).ToList();
      }
    }

    public List<Result> InfoItems {
      get {
        // Results with neither warnings nor errors.
        return GetItems().Where(x => !x.HasWarnings).Where(x => !x.HasErrors).ToList();
      }
    }

    public bool HasErrors => !Errors.IsNullOrEmpty();

    public bool HasWarnings => !Warnings.IsNullOrEmpty();

    public bool HasWarningsOrErrors => (HasErrors || HasWarnings);

    public bool HasInfo => !InfoItems.IsNullOrEmpty();


    public void Clear() {
      Items.Clear();
    }

    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate while others add.
    /// </summary>
    public List<Result> GetItems() {
      lock (Items) {
        return Items.ToList();
      }
    }

    public Result AddResult(Result result) {
      if (result == null) {
        return null;
      }
      // A result without messages is returned but neither logged nor stored.
      if (result.GetMessages().IsNullOrEmpty()) {
        return result;
      }
      if (result.Warnings.Any()) {
        if (LogLevels.HasFlag(LogLevels.Warning)) {
          foreach (var w in result.Warnings) {
            LogMan.Logger.Warn(w.Message);
          }
        }
      }
      if (result.Errors.Any()) {
        if (LogLevels.HasFlag(LogLevels.Error)) {
          foreach (var w in result.Errors) {
            LogMan.Logger.Warn(w.Message);
          }
        }
      }
      if (result.Successes.Any()) {
        if (LogLevels.HasFlag(LogLevels.Success)) {
          foreach (var w in result.Successes) {
            LogMan.Logger.Info(w.Message);
          }
        }
      }
      lock (Items) {
        // Duplicates are judged by the joined message text alone, so a warning and an error with
        // the same text are stored once. The passed result is returned even when it is not stored.
        // Monitor locks are re-entrant, so GetItems can take the lock again here.
        if (!GetItems().Any(x => x.FlattenMessages() == result.FlattenMessages())) {
          Items.Add(result);
        }
      }

      return result;
    }

    public Result AddWarning(params string[] messages) {
      // An empty array yields a result with no message, which AddResult does not store.
      var res = Result.Warning(messages.FirstOrDefault());
      messages.Skip(1).ToList().ForEach(x => res.WithWarning(x));
      return AddResult(res);
    }
    public Result AddWarning(string message) {
      return AddResult(Result.Warning(message));
    }

    public Result AddMaterialWarning(string materialName) {
      var system = DbContextManager.Default.ActiveModel.System;
      // An unknown system type without a manufacturer is treated as no system, which leaves the
      // name blank in the message.
      if (system.SystemType == SystemTypes.Unknown && system.Manufacturer.IsNullOrEmpty()) {
        system = null;
      }

      var warning = Result.Warning("Unable to find any '" + materialName + "' in " + system?.DisplayName() + " materials.");

      // Additional text to include in results if missing material.
      AddMaterialMissingWarning();

      return AddResult(warning);
    }

    public void AddMaterialMissingWarning() {
      if (!this.HasMissingMaterialWarning()) {
        // Added straight to Items, without logging or the duplicate check. Its first message is
        // the marker that HasMissingMaterialWarning looks for, so it is added only once. It
        // precedes the specific warning added after it.
        Items.Add(Result.Warning(MaterialMaster.WarningPartNo).WithWarning("Some of the materials in this drawing could not be found and were substituted where possible."));
      }
    }

    public Result AddMaterialWarning(string materialName, IBayElementModel address = null, string details = "") {
      var msg = "Unable to find any '" + materialName + "' material";
      if (address != null) {
        msg += " for " + address?.GetElementAddress() + ".";
      }
      var warning = Result.Warning(msg);
      if (!details.IsNullOrWhiteSpace()) {
        warning = warning.WithWarning(details);
      }

      // Additional text to include in results if missing material.
      AddMaterialMissingWarning();

      return AddResult(warning);
    }

    public Result AddMaterialWarning(string materialName, double length, IBayElementModel address, string details = "") {
      return AddMaterialWarning(materialName, FxValue.CreateDistance(length), address, details);
    }

    public Result AddMaterialWarning(string materialName, FxValue length, IBayElementModel address, string details = "") {
      var warning = Result.Warning("Unable to find a " + length.DisplayFormula() + " '" + materialName +
                                   "' material for " + address?.GetElementAddress() + ".");
      if (!details.IsNullOrWhiteSpace()) {
        warning = warning.WithWarning(details);
      }

      // Additional text to include in results if missing material.
      AddMaterialMissingWarning();
      return AddResult(warning);
    }

    public Result AddError(string message, Exception exception = null) {
      if (exception != null) {
        // The exception is kept on an ExceptionalError. The result fails either way.
        return AddResult(Result.Fail(new ExceptionalError(message, exception)));
      } else {
        return AddResult(Result.Fail(message));
      }
    }

    public Result AddInformation(params string[] messages) {
      // Result.Ok gives a Result<string>. Passing it to AddResult converts it to a Result that
      // shares the same reasons. An empty array yields no message, so nothing is stored.
      var res = Result.Ok(messages.FirstOrDefault());
      messages.Skip(1).ToList().ForEach(x => res.WithSuccess(x));
      return AddResult(res);
    }
    public Result AddInformation(string message) {
      return AddResult(Result.Ok(message));
    }



    // Return all error messages in a string IEnumerable.
    public IEnumerable<string> GetErrorMessages() {
      return Errors.SelectMany(x => x.GetMessages());
    }

    // Return all warning messages in a string IEnumerable.
    public IEnumerable<string> GetWarningMessages() {
      return Warnings.SelectMany(x => x.GetMessages());
    }

    // Return all info messages in a string IEnumerable.
    public IEnumerable<string> GetInfoMessages() {
      return InfoItems.SelectMany(x => x.GetMessages());
    }

    // Get a List<string> of messages for given ResultTypes. 
    public IEnumerable<string> GetMessages(ResultTypes resultType) {
      List<string> items = new List<string>();
      // The order is errors, warnings, then info. All messages of a matching result are included,
      // so a result with both errors and warnings contributes its messages twice when both flags
      // are set.
      if (resultType.HasFlag(ResultTypes.Error)) {
        items.AddRange(GetErrorMessages());
      }
      if (resultType.HasFlag(ResultTypes.Warning)) {
        items.AddRange(GetWarningMessages());
      }
      if (resultType.HasFlag(ResultTypes.Info)) {
        items.AddRange(GetInfoMessages());
      }
      return items;
    }

    // Return a joined string of messages from given ResultTypes.
    public string JoinMessages(ResultTypes resultType) {
      return string.Join("\n", GetMessages(resultType));
    }

    // Return selected warnings and errors concatenated and delimited by newlines.
    public string GetWarningsAndErrors() {
      return JoinMessages(ResultTypes.Error | ResultTypes.Warning);
    }

    #endregion
    public Result GetLastResult() {
      // The last stored result. A result dropped as a duplicate is not returned here.
      return Items.LastOrDefault();
    }

    public bool HasMissingMaterialWarning() {
      // Recognises the marker added by AddMaterialMissingWarning by its first message only.
      return Warnings.Any(x => x.FirstMessage() == MaterialMaster.WarningPartNo);
    }
  }
}
