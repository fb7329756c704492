using System;

namespace Welririx.Core
{
    /// <summary>
    /// How bad a failed result is; a result without a severity has not failed.
    /// </summary>
    public enum ResultSeverity
    {
        Error = 1,
        Critical = 2,
        Fatal = 3,
        Terminate = 4
    }

    /// <summary>
    /// The outcome of an operation: Success, NoDataFound (both shared instances, so they compare
    /// with ==) or a failure with a code, a severity, a message and the exception behind it.
    /// </summary>
    public class Result
    {
        private static readonly Result s_success = new Result();
        private static readonly Result s_noDataFound = new Result();

        private readonly ResultSeverity m_severity;

        private Result()
        {
        }

        public Result(long code, ResultSeverity severity, string message)
            : this(code, severity, message, null)
        {
        }

        public Result(long code, ResultSeverity severity, string message, Exception inner)
        {
            Code = code;
            m_severity = severity;
            Message = message ?? (inner == null ? null : inner.Message);
            InnerException = inner;
        }

        public Result(long code, ResultSeverity severity, Exception ex)
            : this(code, severity, null, ex)
        {
        }

        public Result(object sender, long code, ResultSeverity severity, string message)
            : this(code, severity, message, null)
        {
        }

        public static Result Success { get { return s_success; } }

        public static Result NoDataFound { get { return s_noDataFound; } }

        public long Code { get; private set; }

        public string Message { get; private set; }

        public Exception InnerException { get; private set; }

        public bool HasFailed { get { return m_severity != 0; } }

        public bool IsSuccess { get { return !HasFailed; } }

        public bool IsNoDataFound { get { return ReferenceEquals(this, s_noDataFound); } }

        /// <summary>
        /// Throws a ResultException carrying this result when it has failed.
        /// </summary>
        public Result Assert(string message = null)
        {
            if (HasFailed)
                throw new ResultException(message ?? Message, this);
            return this;
        }

        /// <summary>
        /// Keeps the worse of the two results: a failure over success, the higher severity over
        /// the lower, NoDataFound over Success.
        /// </summary>
        public static Result operator +(Result left, Result right)
        {
            if (left == null) return right;
            if (right == null) return left;
            if (right.Rank > left.Rank) return right;
            return left;
        }

        private int Rank
        {
            get { return HasFailed ? 1 + (int)m_severity : (IsNoDataFound ? 1 : 0); }
        }

        public override string ToString()
        {
            return HasFailed ? string.Format("{0} {1}: {2}", m_severity, Code, Message)
                             : (IsNoDataFound ? "NoDataFound" : "Success");
        }
    }

    /// <summary>
    /// Raised by Result.Assert and by the module for a failed result.
    /// </summary>
    public class ResultException : Exception
    {
        public ResultException(string message, Result result)
            : base(message ?? (result == null ? null : result.Message), result == null ? null : result.InnerException)
        {
            Result = result;
        }

        public ResultException(Result result)
            : this(null, result)
        {
        }

        public Result Result { get; private set; }
    }
}
