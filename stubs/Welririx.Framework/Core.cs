// Stand-in for the Welririx framework's core types (Result, NullDefault, Converter, ...): what the maker's
// framework provides to every module. Called members only.
using System;
using System.Reflection;

namespace Welririx.Core
{
    public enum ResultSeverity { Success, Info, Information, Confirmation, Warning, Error, Critical, Fatal }

    /// <summary>Outcome of an operation; "+" keeps the worst one.</summary>
    public class Result
    {
        public const long NoDataFoundCode = 100;

        public Result(long code, ResultSeverity severity, string message)
        {
            Code = code;
            Severity = severity;
            Message = message;
        }

        public Result(long code, ResultSeverity severity, Exception ex)
            : this(code, severity, ex == null ? null : ex.Message)
        {
            Exception = ex;
        }

        public Result(object source, long code, ResultSeverity severity, string message, Exception ex)
            : this(code, severity, message)
        {
            Exception = ex;
        }

        public static Result Success { get { return new Result(0, ResultSeverity.Success, (string)null); } }

        public static Result NoDataFound { get { return new Result(NoDataFoundCode, ResultSeverity.Information, "No data found"); } }

        public long Code { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }

        public bool IsSuccess { get { return Severity < ResultSeverity.Error; } }
        public bool HasFailed { get { return !IsSuccess; } }
        public bool IsNoDataFound { get { return Code == NoDataFoundCode; } }

        public static Result operator +(Result a, Result b)
        {
            if (a == null) return b;
            if (b == null) return a;
            return b.Severity >= a.Severity ? b : a;
        }
    }

    public class ResultException : Exception
    {
        public ResultException(Result result) : base(result.Message)
        {
        }
    }

    /// <summary>The framework's "no value" markers: keys of 1 and less mean no record.</summary>
    public static class NullDefault
    {
        public const string StringDefault = "";
        public const int IntDefault = 1;

        public static string Check() { return StringDefault; }
        public static int CheckInt() { return IntDefault; }
    }

    public static class Converter
    {
        public static int CastToInt(object value)
        {
            if (value == null || value is DBNull || (value is string && ((string)value).Trim().Length == 0))
                return NullDefault.IntDefault;
            return Convert.ToInt32(value);
        }

        public static string CastToString(object value)
        {
            return value == null || value is DBNull ? NullDefault.StringDefault : Convert.ToString(value);
        }
    }

    public static class MethodSet
    {
        public static object GetObjectProperty(object target, string propertyName)
        {
            PropertyInfo property = target.GetType().GetProperty(propertyName);
            return property == null ? null : property.GetValue(target, null);
        }
    }
}

namespace Welririx.Core.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>The last moment of the day.</summary>
        public static DateTime MaxTime(this DateTime value)
        {
            return value.Date.AddDays(1).AddTicks(-1);
        }
    }
}
