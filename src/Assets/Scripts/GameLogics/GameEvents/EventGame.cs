/*
 * Declares data-only events for game flow, economy, feedback, map items and damage, each carrying
 * public fields with defaults and no behaviour. Multi-stage flows carry a Phase enum that starts
 * at its first value. Events are created fresh through GetEvent, and every field falls back to its
 * default unless the sender sets it.
 */
using UnityEngine;

public class EvntGameStartProcess : GameEvent
{
    public enum PhaseType
    {
        Start = 0,
        Done
    }

    /// <summary>
    /// A new event always reports Start unless the sender sets it to Done.
    /// </summary>
    public PhaseType Phase = PhaseType.Start;
}

public class EvntGameInitialLoading : GameEvent
{
    public enum PhaseType
    {
        Start = 0,
        End
    }

    public PhaseType Phase = PhaseType.Start;
}

public class EvntGameInGameReadyProcess : GameEvent
{
    public enum PhaseType
    {
        Start = 0,
        InProgress,
        End
    }

    public PhaseType Phase = PhaseType.Start;

    // 준비 단계의 남은 시간 (InProgress 일 때)
    public float InProgressTime = 0f;
}

public class EvntGameReturnToLobbyProcess : GameEvent
{
    public enum PhaseType
    {
        Start = 0,
        Done
    }

    public PhaseType Phase = PhaseType.Start;
}

public class EvntGameEndRedeemProcess : GameEvent
{
}

public class EvntGamePause : GameEvent
{
}

public class EvntGameResume : GameEvent
{
}

public class EvntGameOver : GameEvent
{
    /// <summary>
    /// Defaults to 0 when the sender does not set it.
    /// </summary>
    public int ViewerCount = 0;
}

public class EvntGameArresting : GameEvent
{
    public enum PhaseType
    {
        Start = 0,
        Cancel,
        Arrested
    }

    /// <summary>
    /// Start begins arresting, and Cancel or Arrested ends it.
    /// </summary>
    public PhaseType Phase = PhaseType.Start;
}

public class EvntGameCrimeLevel : GameEvent
{
    /// <summary>
    /// Defaults to 0 until the sender assigns the new crime level.
    /// </summary>
    public int Level = 0;
}

public class EvntGameSelectVehicle : GameEvent
{
    public GameObject Vehicle = null;
}

public class EvntGameUpdateViewer : GameEvent
{
    /// <summary>
    /// Viewer is the new count and Variation is the change; both default to 0.
    /// </summary>
    public int Viewer = 0;
    public int Variation = 0;
}

public class EvntGameUpdateViewerIncrement : GameEvent
{
    /// <summary>
    /// Float counterparts of the viewer fields, defaulting to 0.
    /// </summary>
    public float TotalIncrement = 0f;
    public float Variation = 0f;
}

public class EvntGameObtainViewerParticle : GameEvent
{
    public int Amount = 0;
}

public class EvntGameObtainMoney : GameEvent
{
    public enum SrcType
    {
        World = 0,
        GUI
    }

    /// <summary>
    /// Type has no initializer, so it takes the enum's zero value unless set.
    /// </summary>
    public Common.MoneyType Type;
    public Common.MoneySourceType MoneySource = Common.MoneySourceType.None;
    /// <summary>
    /// Source decides whether Location3D or Location2D is the meaningful location.
    /// </summary>
    public SrcType Source = SrcType.World;
    public int Amount = 0;

    // Source 가 World 일 때 유효
    public Vector3 Location3D = Vector3.zero;

    // Source 가 GUI 일 때 유효
    public Vector2 Location2D = Vector2.zero;
}

public class EvntGameObtainMoneyParticle : GameEvent
{
    public Common.MoneyType Type;
    public Common.MoneySourceType SourceType = Common.MoneySourceType.None;
    public int Amount = 0;
}

public class EvntGameStarChat : GameEvent
{
    public int Identifier;
    public int Count = 0;
    public int IconIndex = 0;
}

public class EvntGameStarChatDisplayed : GameEvent
{
    public int Identifier;
    public Vector2 SourceLocation = Vector2.zero;
}

public class EvntGameActionFeedback : GameEvent
{
    public Common.ActionFeedbackType Type = Common.ActionFeedbackType.None;
    /// <summary>
    /// Generic payload slots, both 0 unless the sender fills them.
    /// </summary>
    public int Int1 = 0;
    public float Float1 = 0f;
}

public class EvntGameActionCategoryLevelUp : GameEvent
{
    public Common.ActionCategory Category;
    public int Level = 0;
}

public class EvntGameAPParticleDestory : GameEvent
{
    public Common.ActionCategory Category;
}

public class EvntGameDailyMissionUpdate : GameEvent
{
    public Common.DailyMissionInfo DailyMission;
}

public class EvntGameCreatedMapItem : GameEvent
{
    public int Identifier;
    public Common.ItemType Type;
    public Vector3 Position = Vector3.zero;
}

public class EvntGameGetMapItem : GameEvent
{
    public int Identifier;
    public Common.ItemType Type;
    /// <summary>
    /// Null unless the sender supplies item data.
    /// </summary>
    public GameDataEditor.GDEMapItemData Data = null;
    public Vector3 Position = Vector3.zero;
}

public class EvntGameDestroyCityObject : GameEvent
{
    public Common.CityObjectType Type;
    public GameObject Killer = null;
    public Vector3 Position = Vector3.zero;
    public int LikeReward = 0;
}

public class EvntGameExplosion : GameEvent
{
    /// <summary>
    /// Citizens pass Owner to ProcessHealth as the hit object.
    /// </summary>
    public GameObject Owner = null;
    /// <summary>
    /// Checked against each citizen's type through IsHittableAttack before any distance test.
    /// </summary>
    public Common.ETargetType TargetType = Common.ETargetType.All;
    public Vector3 Position = Vector3.zero;
    public int Damage = 0;
    /// <summary>
    /// With the default Radius of 0, only a citizen exactly at Position passes the squared distance
    /// test.
    /// </summary>
    public float Radius = 0f;
    public float ExplosionForce = 0f;
    public float ExplosionUpwardModifier = 0f;
    public string ExplosionEffectName = null;
    public string ExplosionSoundName = null;
}

public class EvntGameTickDamage : GameEvent
{
    public Common.TickDamageInfo Info;
}

public class EvntGameTrapDamage : GameEvent
{
    /// <summary>
    /// A HostileCitizen subtracts this directly from its health while alive.
    /// </summary>
    public int Damage = 0;
}

public class EvntGameLifeSteal : GameEvent
{
    public Vector3 Position = Vector3.zero;
    public int StealType = 0;
    public float StealValue = 0f;
    public int OriginalDamage = 0;
}
