/*
 * Exception types for program derivation, each with the usual empty, message, and
 * message-plus-inner constructors. DeriveColumn throws NoProgramLearnedException and
 * TranslationFailedException inside its own try blocks and rethrows them wrapped. Callers
 * therefore see GeneralLearnException, GeneralTranslateException or GeneralGetInputsException, one
 * for each phase.
 */
using System;

namespace DataWrangler.PROSE.Common
{
    public class TranslationFailedException : Exception
    {
        public TranslationFailedException() { }

        public TranslationFailedException(string message) : base(message) { }

        public TranslationFailedException(string message, Exception inner) : base(message, inner) { }
    }

    public class UnsupportedEngineException : Exception
    {
        public UnsupportedEngineException() { }

        public UnsupportedEngineException(string message) : base(message) { }

        public UnsupportedEngineException(string message, Exception inner) : base(message, inner) { }
    }

    public class NoProgramLearnedException : Exception
    {
        public NoProgramLearnedException() { }

        public NoProgramLearnedException(string message) : base(message) { }

        public NoProgramLearnedException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Wraps any failure during learning, including cancellation; the cause is kept as
    /// InnerException and its message is copied.
    /// </summary>
    public class GeneralLearnException : Exception
    {
        public GeneralLearnException() { }
        public GeneralLearnException(string message) : base(message) { }
        public GeneralLearnException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Wraps any failure while translating to one engine, such as an engine that has no translation
    /// target.
    /// </summary>
    public class GeneralTranslateException : Exception
    {
        public GeneralTranslateException() { }
        public GeneralTranslateException(string message) : base(message) { }
        public GeneralTranslateException(string message, Exception inner) : base(message, inner) { }
    }

    public class GeneralGetInputsException : Exception
    {
        public GeneralGetInputsException() { }
        public GeneralGetInputsException(string message) : base(message) { }
        public GeneralGetInputsException(string message, Exception inner) : base(message, inner) { }
    }
}
