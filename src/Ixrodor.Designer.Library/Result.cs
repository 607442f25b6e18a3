using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Outcome of an operation with its success, warning and error messages (FluentResults style, plus warnings).
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Only Error reasons, including ExceptionalError, make a result fail. Warnings and
        /// successes leave it successful.
        /// </summary>
        public List<Reason> Reasons { get; internal set; } = new List<Reason>();

        public IEnumerable<Reason> Successes => Reasons.OfType<Success>();
        public IEnumerable<Reason> Warnings => Reasons.OfType<Warning>();
        public IEnumerable<Reason> Errors => Reasons.OfType<Error>();

        public bool HasWarnings => Warnings.Any();
        public bool HasErrors => Errors.Any();
        public bool Failed => HasErrors;
        public bool Success => !Failed;

        public static Result Ok() => new Result();

        /// <summary>
        /// Success carrying the string both as value and as message.
        /// </summary>
        public static Result<string> Ok(string message) => new Result<string> { Value = message }.WithSuccess(message);

        /// <summary>
        /// Carries the value with no message.
        /// </summary>
        public static Result<T> Ok<T>(T value) => new Result<T> { Value = value };

        public static Result Fail(string message) => Fail(new Error(message));

        public static Result Fail(string message, Exception exception) => Fail(new ExceptionalError(message, exception));

        public static Result Fail(Error error) => new Result().WithReason(error);

        /// <summary>
        /// A warning result still counts as a success.
        /// </summary>
        public static Result Warning(string message) => new Result().WithWarning(message);

        public Result WithReason(Reason reason)
        {
            // A null reason, or one with a null message, is dropped silently. An empty message is
            // kept.
            if (reason?.Message != null)
                Reasons.Add(reason);
            return this;
        }

        public Result WithSuccess(string message) => WithReason(new Success(message));
        public Result WithWarning(string message) => WithReason(new Warning(message));
        public Result WithError(string message) => WithReason(new Error(message));

        public IEnumerable<string> GetMessages() => Reasons.Select(x => x.Message);
        /// <summary>
        /// Joined with newlines. ResultNotifications compares this text to drop duplicates.
        /// </summary>
        public string FlattenMessages() => string.Join("\n", GetMessages());
        public string FirstMessage() => GetMessages().FirstOrDefault();
    }

    /// <summary>
    /// Not derived from Result; the implicit conversions bridge the two.
    /// </summary>
    public class Result<T>
    {
        public List<Reason> Reasons { get; internal set; } = new List<Reason>();

        public T Value { get; set; }
        public T ValueOrDefault => Value;

        public bool Failed => Reasons.OfType<Error>().Any();
        public bool Success => !Failed;

        public Result<T> WithReason(Reason reason)
        {
            if (reason?.Message != null)
                Reasons.Add(reason);
            return this;
        }

        public Result<T> WithSuccess(string message) => WithReason(new Success(message));
        public Result<T> WithWarning(string message) => WithReason(new Warning(message));
        public Result<T> WithError(string message) => WithReason(new Error(message));

        /// <summary>
        /// A failed or valueless Result as Result&lt;T&gt;; both share the same messages.
        /// </summary>
        public static implicit operator Result<T>(Result result) => result == null ? null : new Result<T> { Reasons = result.Reasons };

        /// <summary>
        /// The converted result shares the same Reasons list, so reasons added to either appear in
        /// both. Value is lost.
        /// </summary>
        public static implicit operator Result(Result<T> result) => result == null ? null : new Result { Reasons = result.Reasons };
    }
}
