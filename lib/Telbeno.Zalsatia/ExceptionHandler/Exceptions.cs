using System;

namespace Telbeno.Zalsatia.ExceptionHandler
{
    /// <summary>
    /// The user could not be authenticated for a service the panes call.
    /// </summary>
    public class TelbenoAuthenticationException : Exception
    {
        /// <summary>
        /// Creates the exception.
        /// </summary>
        public TelbenoAuthenticationException()
        {
        }
    }

    /// <summary>
    /// A job could not be submitted to, or polled on, the job server.
    /// </summary>
    public class JobSubmissionServerException : Exception
    {
        /// <summary>
        /// Creates the exception.
        /// </summary>
        public JobSubmissionServerException()
        {
        }

        /// <summary>
        /// Creates the exception with a message, such as the name of the job that failed.
        /// </summary>
        /// <param name="message">The message.</param>
        public JobSubmissionServerException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A Table of Authorities operation was given something it cannot take.
    /// </summary>
    public class TableOfAuthorityException : Exception
    {
        /// <summary>
        /// Creates the exception with a message shown to the user.
        /// </summary>
        /// <param name="message">The message.</param>
        public TableOfAuthorityException(string message)
            : base(message)
        {
        }
    }
}
