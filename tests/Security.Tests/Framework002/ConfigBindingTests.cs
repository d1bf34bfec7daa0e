/*
 * Tests how ConfigBinding routes named values to typed bindings. SetValueBinding registers a
 * binding under a name, optionally with a default, and UpdateValue finds it by name regardless of
 * case and sets its value. Two bindings are equal when their values are.
 */
using Cynotor.Ng.Configuration;
using Xunit;

namespace Security.Tests.Framework002
{
    public class ConfigBindingTests
    {
        [Fact]
        public void ValuesReachTheirBindingsByNameInAnyCase()
        {
            var port = new DwordBind();
            var host = new StringBind();
            var binding = new ConfigBinding();
            binding.SetValueBinding(true, port, "ServerPort");
            binding.SetValueBinding(false, host, "ServerHost");

            // The name is in upper case here but was registered as "ServerPort", so the lookup
            // ignores case.
            binding.UpdateValue("SERVERPORT", 5061);
            binding.UpdateValue("serverhost", "sip.example", false);

            Assert.Equal(5061u, port.Value);
            Assert.Equal("sip.example", host.Value);
        }

        [Fact]
        public void ADefaultIsAppliedAtOnceAndAnUnknownNameChangesNothing()
        {
            var retries = new DwordBind();
            var binding = new ConfigBinding();
            // The default is written into the binding at registration, before any UpdateValue.
            binding.SetValueBinding(retries, "Retries", 3);
            Assert.Equal(3u, retries.Value);

            // "Retry" is not the registered name, so nothing changes and the default of 3 stays.
            binding.UpdateValue("Retry", 9);
            Assert.Equal(3u, retries.Value);
        }

        [Fact]
        public void BindingsAreEqualWhenTheirValuesAre()
        {
            ConfigBinding Make(uint value)
            {
                var binding = new ConfigBinding();
                binding.SetValueBinding(new DwordBind(), "Retries", value);
                return binding;
            }
            // Two separate instances compare equal, so equality goes by bound values and not by
            // reference.
            Assert.Equal(Make(3), Make(3));
            Assert.NotEqual(Make(3), Make(4));
        }

        // An unset value binding ahead of the others does not end the comparison: the later
        // bindings are still compared.
        [Fact]
        public void BindingsAfterAnUnsetValueBindingAreStillCompared()
        {
            ConfigBinding Make(uint value)
            {
                var binding = new ConfigBinding();
                // This binding is never given a value.
                binding.SetValueBinding(false, new ValueBind(), "Extra");
                binding.SetValueBinding(new DwordBind(), "Retries", value);
                return binding;
            }
            Assert.NotEqual(Make(3), Make(4));
        }
    }
}
