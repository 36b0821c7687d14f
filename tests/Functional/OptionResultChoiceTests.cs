/*
 * Checks the app's functional helper types: Option for a value that may be absent, Result for a
 * value or a caught exception, and Choice for one of several typed cases. Each test builds values
 * through the Prelude helpers, implicit conversions or constructors. It then reads them back
 * through Match, the fallbacks or TryPick, so a change to how these types treat empty, default,
 * null or invalid values shows up here.
 */
using System;
using System.Linq;
using RaltaTix.Functional;
using Xunit;
using static RaltaTix.Functional.Prelude;

namespace eBill.Tests.Functional
{
    public class OptionTests
    {
        [Fact]
        public void SomeAndNoneTakeTheirOwnBranch()
        {
            Assert.Equal("some 3", Some(3).Match(v => $"some {v}", () => "none"));
            Assert.Equal("none", Option<int>.None.Match(v => $"some {v}", () => "none"));
            // Both the default struct and a cast from a null string count as empty, so a null
            // never becomes Some.
            Assert.False(default(Option<string>).IsSome);
            Assert.False(((Option<string>)(string)null).IsSome);
            // An Option enumerates as zero or one element, so an empty one is Empty and Some(5)
            // becomes a one-item array.
            Assert.Empty(Optional<string>(null));
            Assert.Equal(new[] { 5 }, Some(5).ToArray());
        }

        [Fact]
        public void IfNoneCallsTheFallbackOnlyWhenEmpty()
        {
            // The counter shows whether the fallback ran: it stays 0 after the Some call, and the
            // None call returns ++calls, that is 1.
            var calls = 0;
            Assert.Equal(1, Some(1).IfNone(() => ++calls));
            Assert.Equal(0, calls);
            Assert.Equal(1, Option<int>.None.IfNone(() => ++calls));
            Assert.Equal(7, Option<int>.None.IfNone(7));
            // IfNoneUnsafe is the variant whose fallback may return null.
            Assert.Null(Option<string>.None.IfNoneUnsafe(() => null));
        }

        [Fact]
        public void BindAndSelectKeepNone()
        {
            // Bind doubles Some(2) into Some(4); a None on either side of Bind or Select stays
            // None.
            Assert.Equal(4, Some(2).Bind(v => Some(v * 2)).IfNone(0));
            Assert.False(Some(2).Bind(_ => Option<int>.None).IsSome);
            Assert.False(Option<int>.None.Bind(v => Some(v)).IsSome);
            Assert.False(Option<int>.None.Select(v => v + 1).IsSome);
            Assert.True(Some(2).TryGetValue(out var value) && value == 2);
        }
    }

    public class ResultTests
    {
        [Fact]
        public void ValueAndErrorTakeTheirOwnBranch()
        {
            var error = new InvalidOperationException("x");
            Assert.Equal(2, new Result<int>(2).Match(v => v, e => -1));
            Assert.Same(error, new Result<int>(error).Match(v => null, e => e));
            Assert.Equal(-1, new Result<int>(error).IfError(() => -1));
            // A null passed to the constructor is still a value, not an error, so IfError returns
            // null rather than its fallback.
            Assert.Null(new Result<string>((string)null).IfError(() => "error"));
        }

        [Fact]
        public void DefaultIsAnError()
        {
            var exception = default(Result<int>).Match(v => null, e => e);
            // The default struct holds no value, so Match reports the shared
            // InvalidException.Default instance, checked by reference.
            Assert.Same(InvalidException.Default, exception);
        }

        [Fact]
        public void MappingPassesErrorsOnAndCapturesThrows()
        {
            var error = new Exception("first");
            Assert.Same(error, new Result<int>(error).Select(v => v + 1).Bind(v => new Result<int>(v)).Match(v => null, e => e));
            // An exception thrown inside Select is caught and carried as the error instead of
            // escaping the call.
            var thrown = new Result<int>(1).Select<int>(v => throw new FormatException()).Match(v => null, e => e);
            Assert.IsType<FormatException>(thrown);
            // Try(() => 1) gives 1 and Bind adds 2, so the value 3 comes back and the 0 fallback
            // is never used.
            Assert.Equal(3, Try(() => 1).Bind(v => Result.From(v + 2)).IfError(e => 0));
        }
    }

    public class ChoiceTests
    {
        [Fact]
        public void MatchCallsTheHandlerOfTheStoredCase()
        {
            Choice<int, string> two = "a";
            Choice<int, string, bool, double, long> five = 4L;
            Choice<int, string, bool, double, long, char> six = 'c';
            Assert.Equal("a", two.Match(i => "int", s => s));
            Assert.Equal("long", five.Match(i => "int", s => "string", b => "bool", d => "double", l => "long"));
            Assert.Equal("char", six.Match(i => "", s => "", b => "", d => "", l => "", c => "char"));
            // Cases are numbered from 1, so a bool in the third position reports IsT3.
            Assert.True(Choice.From<int, string, bool>(true).IsT3);
        }

        [Fact]
        public void TheInvalidStateNeedsItsOwnHandler()
        {
            var invalid = Choice<int, string>.Invalid;
            Assert.True(invalid.IsInvalid);
            Assert.Equal("invalid", invalid.Match(i => "", s => "", () => "invalid"));
            // Without the extra handler, Match has nowhere to send the invalid state and throws.
            Assert.Throws<InvalidException>(() => invalid.Match(i => "", s => ""));
        }

        [Fact]
        public void TryPickHandsOnTheOtherCases()
        {
            Choice<int, string, bool> choice = "x";
            // TryPick fails for a stored string and hands back the remaining cases as a narrower
            // Choice, where string is now the first case, hence IsT1.
            Assert.False(choice.TryPick<int>(out int _, out Choice<string, bool> others));
            Assert.True(others.IsT1);
            Assert.Equal(choice, (Choice<int, string, bool>)"x");
        }
    }
}
