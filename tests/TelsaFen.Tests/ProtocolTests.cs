using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Battle;
using Xunit;

namespace TelsaFen.Tests
{
  public class ProtocolTests
  {
    [Fact]
    public void EntityWithListMapNestedStructAndEnumSurvivesTheRoundTrip()
    {
      var snapshot = new SnapshotEntity
      {
        Characters = new Dictionary<string, CharacterEntity>
        {
          { "g-1", new CharacterEntity { Id = 7, Health = 90, InvalidSkills = new List<int> { 3, 5 } } }
        },
        Action = new ActionEntity { SkillId = 13, UtcAt = 1234567890123L },
        TimeLeft = 42
      };
      var skill = new SkillEntity
      {
        MetaType = SkillMetaType.Heal,
        Effects = new List<EffectEntity> { new EffectEntity { TargetParameter = "health", Target = EffectTarget.Self, Value = -12 } }
      };

      var readSnapshot = snapshot.asBytes().parseBytes<SnapshotEntity>();
      var readSkill = skill.asBytes().parseBytes<SkillEntity>();

      var character = readSnapshot.Characters["g-1"];
      Assert.Equal(new[] { 7, 90 }, new[] { character.Id, character.Health });
      Assert.Equal(new List<int> { 3, 5 }, character.InvalidSkills);
      Assert.Equal(13, readSnapshot.Action.SkillId);
      Assert.Equal(1234567890123L, readSnapshot.Action.UtcAt);
      Assert.Equal(42, readSnapshot.TimeLeft);
      Assert.Null(readSnapshot.Metadata);
      Assert.Equal(SkillMetaType.Heal, readSkill.MetaType);
      Assert.Equal("health", readSkill.Effects[0].TargetParameter);
      Assert.Equal(-12, readSkill.Effects[0].Value);
    }
  }
}
