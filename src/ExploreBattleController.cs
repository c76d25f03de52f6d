/*
 * Runs a turn-based fight between the explorer and one enemy during exploration. Exeture marks
 * both sides as in battle, sets up the escape button and health bars, and picks the first attacker
 * at random. Each Attack call reports hits to OnReceiveDamage and its end to a move-back callback
 * that starts the next turn, so turns chain through callbacks rather than a loop. The fight ends
 * on the enemy's death, which leads to a reward and back to exploration, or when a requested
 * escape takes effect.
 */
using UnityEngine;

public class ExploreBattleController {
    public Character play;
    public Fairy enemy;
    public ExploreLogicEvent logic;
    public TaskEvent taskEvent;
    public bool isWaitEnterBattle = false;
    bool isEscape;
    bool isEscapeSucess;
    bool isPlayAttack = true;
    public ExploreBattleController(Character play, Fairy fairy, ExploreLogicEvent logic) {
        this.play = play;
        this.enemy = fairy;
        this.logic = logic;
    }
    ExploreEventData data {
        get {
            return logic.data;
        }
    }
    public ExploreController exploreController {
        get {
            return GameManager.instance.exploreController;
        }
    }
    public ExploreRecView view {
        get {
            return UIController.instance.GetUI<ExploreRecView>();
        }
    }
    public void Exeture() {
        play.battleController.isInBattle = true;
        enemy.battleController.isInBattle = true;

        isEscape = false;
        view.SetBtnInfo(Escape);
        view.InitBloodWidget(play, enemy);
        // True lets the player strike first; Battle flips the flag after each attack so the sides
        // alternate.
        isPlayAttack = Common.RandomHit(0.5f);
        Battle();
    }
    void Battle() {
        Debug.Log("Battle");
        if (isEscapeSucess) {
            return;
        }
        // The flag is flipped right after the attack starts, so in the move-back callbacks it
        // already names the side that attacks next.
        if (isPlayAttack) {
            play.battleController.Attack(enemy, OnReceiveDamage, PlayAttackMoveBack, true);
        } else {
            enemy.battleController.Attack(play, OnReceiveDamage, EnemyAttackMoveBack, true);
        }
        isPlayAttack = !isPlayAttack;
    }

    /// <summary>
    /// Only the enemy's death leads on to rewards; on the player's death just the enemy bar is
    /// hidden, and AttackMoveBack then stops the turn chain.
    /// </summary>
    private void OnReceiveDamage(Fairy fairy) {
        if (!enemy.isAlive) {
            OnEnemyFail();
        } else if (!play.isAlive) {
            HideBlood();
        }
    }

    void EnemyAttackMoveBack() {
        enemy.fairyActionController.StartIdle();
        AttackMoveBack();
    }

    void PlayAttackMoveBack() {
        play.fairyActionController.StartIdle();
        AttackMoveBack();
    }

    private void AttackMoveBack() {
        if (!play.isAlive || !enemy.isAlive) return;
        // Because isPlayAttack names the next attacker here, a requested escape takes effect after
        // an enemy attack finishes, where the player would strike.
        if (isEscape && isPlayAttack) {
            _Escape();
        }else {
            Battle();
        }
    }
    void BattleActionEnd() {
        view.RefreshStateWidget();
    }
    void OnEnemyFail() {
        GameAchievementManager.instance.CompleteAchivement("BattleWin");
        logic.EventComplete();
        view.HideBtn();
        HideBlood();
        KillEnemy();
    }
    void KillEnemy() {
        EnemyDie();
        // The mood change applies only to enemies with an id below 50.
        if (enemy.id < 50) {
            play.changeMood(play.chaData.kill);
        }
        GameAchievementManager.instance.CompleteAchivement("KillEnemy");

    }
    void EnemyDie() {
        iTween.Stop(enemy.fairyActionController.gameObject);
        // Runs in sequence: death action, then death chat, then the alpha change; only after that
        // does exploration resume and the event reward get given.
        enemy.fairyActionController.StartAction(BaseActionController.ActionType.die,
            () => {
                logic.ShowEnemyDieChat(enemy, () => {
                    enemy.fairyActionController.ChangeChaAlpha(1, 0, 0.5f, 0, () => {
                        continueExplore();
                        logic.OnCompleteEventGitReward();
                    });
                });
            });
    }

    void ReleaseEnemy() {
        enemy.fairyActionController.ChangeDirection("r");
        logic.WalkToPosition(enemy.fairyActionController, ExploreScene.instance.enemyInitPos, () => {
            continueExplore();
        });
    }
    void continueExplore() {
        exploreController.EndBattle();
        play.battleController.isInBattle = false;
    }
    void HideBlood() {
        view.enemyBloodWidget.Hide();
    }
    void Escape() {
        isEscape = true;
        Debug.Log("Escape");
    }
    /// <summary>
    /// Setting isEscapeSucess makes any later Battle call return at once. The player loses 10 mood
    /// and walks back to playInitPos; on arrival, both the battle and the exploration end.
    /// </summary>
    void _Escape() {
        isEscapeSucess = true;
        HideBlood();
        play.changeMood(-10);
        GameManager.instance.exploreController.exploreView.stateWidget.Refresh();
        logic.WalkToPosition(play.fairyActionController, ExploreScene.instance.playInitPos, () => {
            exploreController.EndBattle();
            exploreController.OnExploreOver();
        });
        play.actionController.StartMoving();
    }
    public GameObject playGameObject {
        get {
            return play.actionController.gameObject;
        }
    }
    public GameObject enemyGameObject {
        get {
            return enemy.fairyActionController.gameObject;
        }
    }
    public void EndBattle() {
    }

}
