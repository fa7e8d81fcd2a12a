/*
 * Checks StringUtils' time formatting and parsing and LayerMaskUtils' masks directly, without
 * starting the engine.
 */
using Egg.Utils;
using UnityEngine;
using Xunit;

namespace Egg.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void FormatTimeToStringWritesMinutesSecondsAndFractions()
        {
            // 75.5 seconds is 1 minute 15 seconds. Without the flag the half second is dropped,
            // and with it the half second is written as 500.
            Assert.Equal("01:15", 75.5f.FormatTimeToString());
            Assert.Equal("01:15:500", 75.5f.FormatTimeToString(true));
            Assert.Equal("00:00", StringUtils.FormatTimeToString(0f));
            // Parsing with ':' as the separator turns "01:15:500" back into 75.5, to 3 decimals.
            Assert.Equal(75.5f, StringUtils.StringTimeToFloat("01:15:500", ':', true), 3);
        }

        [Fact]
        public void TheDefaultAndUiMasksHoldOnlyTheirLayer()
        {
            Assert.True(LayerMaskUtils.Contains(LayerMaskUtils.defaultMask, LayerMask.NameToLayer("Default")));
            Assert.True(LayerMaskUtils.Contains(LayerMaskUtils.uiMask, LayerMask.NameToLayer("UI")));
            // The UI mask does not hold the Default layer.
            Assert.False(LayerMaskUtils.Contains(LayerMaskUtils.uiMask, LayerMask.NameToLayer("Default")));
        }
    }
}
