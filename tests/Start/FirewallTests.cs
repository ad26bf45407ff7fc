using System;
using NetFwTypeLib;
using SmartShareRestart;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The firewall job of SmartShareRestart through its csFWMgr_RS, on the in-memory firewall (there is no COM here).
    /// </summary>
    public class FirewallTests
    {
        readonly INetFwPolicy2 policy = (INetFwPolicy2)Activator.CreateInstance(ComType.GetTypeFromProgID("HNetCfg.FwPolicy2"));

        public FirewallTests()
        {
            // Each test starts from a firewall without rules that is on for every profile.
            foreach (INetFwRule rule in policy.Rules)
                policy.Rules.Remove(rule.Name);
            foreach (NET_FW_PROFILE_TYPE2_ profile in new[] { NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN, NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE, NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC })
                policy[profile] = true;
        }

        /// <summary>
        /// Sets the rules as the restart program does: both checks then pass, with the seven rules.
        /// </summary>
        void SetRulesAndCheck()
        {
            csFWMgr_RS.SetRule();
            csFWMgr_RS.SetRule_DMSDMR();
            Assert.True(csFWMgr_RS.CheckRule());
            Assert.True(csFWMgr_RS.CheckRule_DMSDMR());
            Assert.Equal(7, policy.Rules.Count);
        }

        [Fact]
        public void SetRulesAddsTheMissingRulesOnce()
        {
            Assert.False(csFWMgr_RS.CheckRule());
            Assert.False(csFWMgr_RS.CheckRule_DMSDMR());

            SetRulesAndCheck();
            SetRulesAndCheck();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DisabledOrBlockingRuleOfTheSameNameFailsUntilSetAgain(bool block)
        {
            SetRulesAndCheck();
            foreach (INetFwRule rule in new[] { policy.Rules.Item("LGSS(SSDP-In)"), policy.Rules.Item("SmartShare DMR") })
            {
                if (block)
                    rule.Action = NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
                else
                    rule.Enabled = false;
            }
            Assert.False(csFWMgr_RS.CheckRule());
            Assert.False(csFWMgr_RS.CheckRule_DMSDMR());

            SetRulesAndCheck();
        }

        [Fact]
        public void ARuleForTheActiveAndAnotherProfileCounts()
        {
            SetRulesAndCheck();
            // The active profile is private; each rule also covers public.
            foreach (INetFwRule rule in policy.Rules)
                rule.Profiles = (int)(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE | NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC);

            SetRulesAndCheck();
        }

        [Fact]
        public void FirewallOffForTheCurrentProfilePasses()
        {
            policy[(NET_FW_PROFILE_TYPE2_)policy.CurrentProfileTypes] = false;

            Assert.True(csFWMgr_RS.CheckRule());
            Assert.True(csFWMgr_RS.CheckRule_DMSDMR());
        }
    }
}
