/*
 * Runs the AI rivals of a race. At Start it gives each contender a random name, keeps an inactive
 * copy keyed by that name, and starts every rider on "gamestart". Each frame it fires "victory"
 * with false if the player strays past levelHalfWidth sideways. It also teleports contenders
 * trailing too far to just behind the player with a speed bonus, and caps those leading too far. A
 * "snowboarder_death" event respawns the rider a second later from its stored copy.
 */
using AlreNor.Services.DevTools.EventListener;
using System.Collections.Generic;
using AlreNor.Services.DevTools.Cache;
using NaughtyAttributes;
using UnityEngine;
using System.Collections;
using AlreNor.Services.GameTools;
using AlreNor.Services.GameTools.Csv;
using AlreNor.Tools.Extensions;
using UI.InGame;

namespace Gameplay.Player {
  public class HiveMind : MonoBehaviour {
    /// <summary>
    /// Names used when the random name service throws.
    /// </summary>
    readonly List<string> fallback = new List<string>{
      "frostbite_",
      "pine rider",
      "slopekid",
      "icewolf42",
      "carveeeee",
      "glacier.runner",
      "blizzard_zz",
      "powder.dash",
      "YETI",
      "drift_771",
      "SNOW KINGGG",
      "СНЕЖОК",
      "Flurr",
      "chillpeak",
      "justme",
      "white.viper",
      "Blazz",
      "los copos",
      "mr.avalanche",
      "sled777_fun",
      "король гор 2222",
      "moguldrop",
      "zephyrr",
      "Shadow404[SK]",
      "ridgeo",
      "peak.flow",
      "yuki_0311",
      "I never stop",
      "Gloomy",
      "turbo flake",
      "iceberg.slider",
      "BOOMZ",
      "yesyesyes",
      "rbeast912",
      "שלגלבן",
      "Tempesta",
      "Racer456XP",
      "Slayer77",
      "Unstoppable",
      "korvo",
      "plunk4471",
      "[mod]tundra",
      "vortx",
      "kilo.rdx",
      "brrrrr",
      "slidemaster",
      "aurora_",
      "robox",
      "flake2231",
      "sneaky",
    };

    [SerializeField]
    float maximumContenderLagDistance = 50f;

    [SerializeField]
    float maximumContenderLeadDistance = 10f;

    [SerializeField]
    float hiddenSpawnDistance = 10f;

    [MinMaxSlider(0f, 100f)]
    public Vector2 bonusSpeedAfterCheating;

    [MinMaxSlider(0f, 100f)]
    public Vector2 slowDownMalus;

    [SerializeField]
    float levelHalfWidth = 100f;

    List<Snowboarder> contenders;

    readonly Dictionary<string, Snowboarder> clones = new Dictionary<string, Snowboarder>();

    [SerializeField, Range(0, 100)]
    float dontCheatAfterRaceCompletion = 80f;

    bool isSubscribed;

    public void Start() {
      RandomNames.Init(timeToLive:8, timeUnit:TIME_UNIT.Hours);
      contenders = Snowboarder.FindContenders();
      SubscribeToEvents();
      CloneContenders();
    }

    void SubscribeToEvents(){
      if (isSubscribed) return;
      isSubscribed = true;
      EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", this.gameObject, GameStart);
      // Disabling stops Update and makes pending and later respawns bail out.
      EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", this.gameObject, _ => this.enabled = false);
      EventListenerCenter.Default.SubscribeUntilDestroy<Snowboarder>("snowboarder_death", this.gameObject, OnSnowboarderDestroyed);
    }

    void CloneContenders(){
      clones.Clear();
      foreach (var contender in contenders) {
        RandomizeName(contender);
        var clone = Instantiate(contender);
        // Templates stay inactive so they do not race, and they keep the transform the contender
        // had at Start.
        clone.gameObject.SetActive(false);
        // Keyed by the new name, which RespawnSnowBoarder looks up; two contenders given the same
        // name share one entry, the later copy replacing the earlier.
        clones[contender.name] = clone;
      }
    }

    void RandomizeName(Snowboarder contender) {
      string name;
      try {
        name = RandomNames.GetRandomName();
      }
      catch (System.Exception) {
        name = fallback.RandomElement();
      }
      // Cut to 10 characters, so "glacier.runner" becomes "glacier.ru".
      contender.name = name.Substring(0, Mathf.Min(name.Length, 10));
    }

    void GameStart(bool obj) {
      StartAllSnowBoarders();
    }

    void StartAllSnowBoarders() {
      Snowboarder.Player().Race();
      contenders.ForEach(contender => contender.Race());
    }

    void Update() {
      EnsurePlayerIsWithinLevelBounds();
      AdaptContendersDifficulty();
    }

    void EnsurePlayerIsWithinLevelBounds() {
      var tooFar = Mathf.Abs(Snowboarder.Player().transform.position.x) > levelHalfWidth;
      if (tooFar) {
        // Fires on every frame that |x| exceeds levelHalfWidth, e.g. x = -101 with a half width of
        // 100.
        EventListenerCenter.Default.Trigger("victory", false);
      }
    }

    void AdaptContendersDifficulty() {
      var allYetAlive = contenders.FindAll(c => !c.IsDead);
      foreach (var activeContender in allYetAlive) {
        var lag = GetLag(activeContender);
        var isBehindPlayer = lag > 0;
        // Contenders level with or ahead of the player (lag <= 0) are invincible; only those
        // behind have IsInvincible off.
        activeContender.IsInvincible = !isBehindPlayer;
        // With player z 200 and default settings, a contender at z 140 (lag 60 > 50) is cheated
        // forward, and one at z 215 (lag -15 < -10) is slowed.
        if (lag > maximumContenderLagDistance) Cheat(activeContender);
        if (lag < -Mathf.Abs(maximumContenderLeadDistance)) SlowDown(activeContender);
      }
    }

    void SlowDown(Snowboarder contender) {
      var deltaPercent = Random.Range(
        this.slowDownMalus.x,
        this.slowDownMalus.y
      );
      // Rerolled on every frame the contender stays too far ahead; with player max 30 and a roll
      // of 20, the cap is 24.
      var targetMaximumSpeed =
        Snowboarder.Player().ForwardMaximumSpeed * (1 - deltaPercent / 100);
      // The minimum is lowered when needed so it does not exceed the new maximum.
      contender.ForwardMinimumSpeed = Mathf.Min(
        contender.ForwardMinimumSpeed,
        targetMaximumSpeed
      );
      contender.ForwardMaximumSpeed = targetMaximumSpeed;
    }

    float GetLag(Component contender) {
      var playerPosition = Snowboarder.Player().transform.position;
      // assuming player is in front of contenders
      return playerPosition.z - contender.transform.position.z;
    }

    void Cheat(Snowboarder contender) {
      // No cheating once progress reaches the threshold; 80 means from 0.8 on.
      if (RaceProgressIndicator.CurrentProgress >= dontCheatAfterRaceCompletion / 100f) return;

      // respawn just behind the player
      var teleportPosition = Snowboarder.Player().transform.position;
      teleportPosition.z -= hiddenSpawnDistance;
      // assuming ground is above player
      teleportPosition.y = ComputeMinimumAltitude(teleportPosition);

      var deltaPercent = Random.Range(
        this.bonusSpeedAfterCheating.x,
        this.bonusSpeedAfterCheating.y
      );
      // A roll of 10 on a player max of 30 gives a cap of 33, above the player's.
      var targetMaximumSpeed =
        Snowboarder.Player().ForwardMaximumSpeed * (1 + deltaPercent / 100);
      contender.ForwardMinimumSpeed = Mathf.Min(
        contender.ForwardMinimumSpeed,
        targetMaximumSpeed
      );
      contender.ForwardMaximumSpeed = targetMaximumSpeed;
      contender.Body.MovePosition(teleportPosition);
    }

    /// <summary>
    /// Casts straight down from 100 units above with no length limit and returns the first hit's
    /// height; with no hit the given height is kept.
    /// </summary>
    float ComputeMinimumAltitude(Vector3 position) {
      var top = position + Vector3.up * 100;
      var bottom = position;
      if (Physics.Raycast(top, bottom - top, out var hit))
        return hit.point.y;
      return position.y;
    }

    void OnSnowboarderDestroyed(Snowboarder deadSnowboarder) {
      if (deadSnowboarder == null) return;
      // Removed even while disabled, so later difficulty passes skip it.
      contenders.Remove(deadSnowboarder);
      if (!this.enabled) return;
      StartCoroutine(RespawnSnowBoarder(deadSnowboarder.name));
    }

    private IEnumerator RespawnSnowBoarder(string name) {
      yield return new WaitForSeconds(1);
      if (!this.enabled) yield break;
      // Only riders whose name has a stored template respawn.
      if (!clones.TryGetValue(name, out var contender)) yield break;
      var snowboarder = Instantiate(contender);
      // Restores the exact name, since Instantiate adds a suffix, so this copy finds the same
      // template when it dies.
      snowboarder.name = name;
      snowboarder.gameObject.SetActive(true);
      snowboarder.Race();
      contenders.Add(snowboarder);
      // Places the copy behind the player with a speed bonus; past the progress threshold it stays
      // at the template's Start position.
      Cheat(snowboarder);
    }

    void OnDestroy(){
      this.StopAllCoroutines();
    }
  }
}
