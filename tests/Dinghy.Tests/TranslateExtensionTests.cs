/*
 * TranslateExtension returns the resource string for a known key and the key itself for an unknown
 * one, called here with a null service provider.
 */
using Dinghy.Common;
using Dinghy.Resx;
using Xunit;

namespace Dinghy.Tests
{
    public class TranslateExtensionTests
    {
        [Fact]
        public void GivesTheResourceStringOrTheKeyWhenMissing()
        {
            Assert.Equal(AppResources.SignIn, new TranslateExtension { Text = "SignIn" }.ProvideValue(null));
            Assert.Equal("NoSuchKey", new TranslateExtension { Text = "NoSuchKey" }.ProvideValue(null));
        }
    }
}
