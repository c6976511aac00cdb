/*
 * Runs the attack phase on three rows at once. In each row the front-most player unit able to
 * attack runs to the first enemy it can reach. If a magic wall its color can't pass comes first,
 * it runs to the wall instead and is killed if the wall is still active. Units behind it follow in
 * a line, each one spacing further back. A fight runs as a coroutine that trades damage every half
 * second until one side falls, then calls Attack(row) again, so each row re-evaluates in a loop.
 * When nothing is left to hit, attack-capable player units are sent to bonus scores.
 */
using DG.Tweening;
using Game.Base;
using Game.Base.Configs;
using Game.Behaviour;
using UnityEngine;

namespace Game.Controllers
{
    public class AttackController
    {
        public enum AttackResult
        {
            WIN,
            LOSE
        }

        public event System.Action<float> FrontUnitMoved;
        private Game.Base.Configs.TimingSettings moveSettings;

        private PlayerFieldController playerFieldController;
        private EnemyFieldController enemyFieldController;

        private float offsetValue = 50;

        public AttackController(PlayerFieldController playerFieldController, EnemyFieldController enemyFieldController)
        {
            this.playerFieldController = playerFieldController;
            this.enemyFieldController = enemyFieldController;
            moveSettings = Settings.GetTimingSettings();
        }

        public void StartAttack()
        {
            offsetValue = 50;
            Helpers.Invoke(() =>
            {
                // All three rows start together, after the configured wait.
                for (int i = 0; i < 3; i++)
                    Attack(i);
            }, moveSettings.waitBeforAttack);
        }

        private void Attack(int row)
        {
            // Once the player has no live units or the enemy field reports a win, the row ends.
            // Every unit that can still attack goes to bonus scores from where it stands.
            if (!playerFieldController.HasLiveUnits || enemyFieldController.Win)
            {
                for (int i = 7; i >= 0 ; i--)
                {
                    PlayerUnit playerUnit = playerFieldController.GetUnit(i, row) as PlayerUnit;
                    if (playerUnit != null)
                    {
                        if (playerFieldController.CanUnitAttack(i, row))
                        {
                            playerFieldController.SendUnitToBonusScores(i, row, playerUnit.transform.position.x);
                        }
                    }
                }
                return;
            }
            
            PlayerUnit attackUnit = null;
            int playerFirstUnitCol = 7;

            // Column 7 is the front, so the scan goes backwards. The loop ends on the attacker's
            // column, or on -1 when no unit can attack, in which case attackUnit stays null.
            for (; playerFirstUnitCol >= 0; playerFirstUnitCol--)
            {
                PlayerUnit playerUnit = playerFieldController.GetUnit(playerFirstUnitCol, row) as PlayerUnit;
                if (playerUnit != null)
                {
                    if (playerFieldController.CanUnitAttack(playerFirstUnitCol, row))
                    {
                        attackUnit = playerUnit;
                        break;
                    }
                }
            }

            if (attackUnit == null)
                return;
                        
            EnemyUnit targetUnit = null;
            MagicFire wallUnit = null;
            float attackUnitPosX = 0;
            int lastCol = enemyFieldController.Cols;
            // The enemy field is scanned from column 0 upward. It stops at whichever comes first:
            // a wall that blocks this attacker's color, or a live, unfrozen enemy. lastCol records
            // where the scan stopped.
            for (int i = 0; i < enemyFieldController.Cols; i++)
            {
                if (!enemyFieldController.PlayerUnitCanPass(i, row, attackUnit.Color()))
                {
                    wallUnit = enemyFieldController.GetMagicWall(i, row);
                    attackUnitPosX = wallUnit.transform.position.x;
                    lastCol = i;
                    break;
                }

                EnemyUnit unit = enemyFieldController.GetUnit(i, row);
                if (unit != null && unit.IsAlive() && !unit.Frozen)
                { 
                    targetUnit = unit;
                    // The attacker stops one spacing short of an enemy so it stands beside it. For
                    // a wall it runs onto the wall's own x.
                    attackUnitPosX = targetUnit.transform.position.x - playerFieldController.SpacingHorizontal;
                    lastCol = i;
                    break;
                }
            }

            if (targetUnit == null && wallUnit == null)
            {
                float attackLength;
                if (enemyFieldController.FieldSize.x < playerFieldController.Size.width)
                    attackLength = playerFieldController.Size.width;
                else
                    attackLength = enemyFieldController.FieldSize.x;

                float toX = 0;
                PlayerUnit lastUnit = playerFieldController.GetUnit(playerFieldController.Cols - 1, row) as PlayerUnit;
                // If the player's last-column unit is alive, the target is enemy column 1 plus one
                // spacing per column of the attacker. Otherwise the unit stays in place, and it
                // never moves backwards. Attack(row) then runs again at once for the next unit.
                if (lastUnit != null && lastUnit.IsAlive())
                    toX = enemyFieldController.GetXByColNumber(1) + playerFieldController.SpacingHorizontal * playerFirstUnitCol;
                else
                    toX = attackUnit.transform.position.x;

                if (attackUnit.transform.position.x > toX)
                    toX = attackUnit.transform.position.x;

                playerFieldController.SendUnitToBonusScores(playerFirstUnitCol, row, toX);
                Attack(row);          
                return;
            }

            // An attacker already in a fight is not sent again, but the followers below are still
            // realigned.
            if (!attackUnit.AttackActive)
            {
                FrontUnitMoved(attackUnitPosX);
                // Any running tween on the unit is killed first, so the new run doesn't compete
                // with an old one.
                DOTween.Kill(attackUnit.transform);
                var attackTween = attackUnit.RunTo(attackUnitPosX, moveSettings.attackMoveSpeed, true).SetEase(Ease.Linear);
                if (wallUnit == null)
                {
                    attackTween.OnComplete(() =>
                    {
                        Helpers.StartCoroutine(AttackUnits(attackUnit, targetUnit, row));
                    });
                } else
                {
                    // wallUnit is reassigned and cleared further down before the tween finishes.
                    // The closure therefore captures a copy holding this wall.
                    var wallUnitCopy = wallUnit;
                    attackTween.OnComplete(() =>
                    {
                        if (wallUnitCopy != null && wallUnitCopy.Active)
                        {
                            attackUnit.KillInstantly();
                            Helpers.Invoke(() =>
                            {
                                Attack(row);
                            }, 0.7f); //time on magic particles
                        }
                        else
                        {
                            Attack(row);
                        }
                    });

                    float dist = attackUnitPosX - attackUnit.transform.position.x;
                    float time = dist / moveSettings.attackMoveSpeed;
                    // The wall starts burning 0.3 s before the unit arrives. For example, a
                    // distance of 300 at speed 600 takes 0.5 s, so Burn fires at 0.2 s.
                    float waitTime = time - 0.3f; //delay for burn animation
                    Helpers.Invoke(() =>
                    {
                        if (wallUnitCopy != null)
                            wallUnitCopy.Burn();
                    }, waitTime);
                }
            }

            wallUnit = null;
            // Each follower looks for walls only in columns before the previous unit's stop, one
            // fewer each time. With the target at column 4, the first follower scans columns 0 to
            // 2 and the next scans 0 to 1.
            lastCol--;
            for (int i = playerFirstUnitCol - 1; i >= 0; i--)
            {
                PlayerUnit unit = playerFieldController.GetUnit(i, row) as PlayerUnit;
                if (playerFieldController.CanUnitAttack(i, row) && !unit.AttackActive)
                {    
                    DOTween.Kill(unit.transform);
                    // Each follower aims one spacing behind the previous target. If a blocking
                    // wall in its scanned columns lies at or before that x, it stops at the wall
                    // instead, and later followers line up behind the wall.
                    attackUnitPosX -= playerFieldController.SpacingHorizontal;
                    for (int j = 0; j < lastCol; j++)
                    {
                        if (!enemyFieldController.PlayerUnitCanPass(j, row, unit.Color()))
                        {
                            wallUnit = enemyFieldController.GetMagicWall(j, row);
                            if (wallUnit.transform.position.x <= attackUnitPosX)
                            {
                                attackUnitPosX = wallUnit.transform.position.x;
                            }
                            else
                            {
                                wallUnit = null;
                            }
                            break;
                        }
                    }
                    var unitMoveTween = unit.RunTo(attackUnitPosX, moveSettings.attackMoveSpeed, true).SetEase(Ease.Linear);
                    if (wallUnit != null)
                    {
                        var wallUnitCopy = wallUnit;
                        unitMoveTween.OnComplete(() =>
                        {
                            if (wallUnitCopy != null && wallUnitCopy.Active)
                            {
                                unit.KillInstantly();
                                Helpers.Invoke(() =>
                                {
                                    Attack(row);
                                }, 0.7f); //time on magic particles
                            }
                            else
                            {
                                Attack(row);
                            }
                        });
                        float dist = attackUnitPosX - unit.transform.position.x;
                        float time = dist / moveSettings.attackMoveSpeed;
                        float waitTime = time - 0.3f; //delay for burn animation
                        Helpers.Invoke(() =>
                        {
                            if (wallUnitCopy != null)
                                wallUnitCopy.Burn();
                        }, waitTime);
                        wallUnit = null;
                    }
                    else
                    {
                        // Followers that reach their spot just go idle. They fight only when a
                        // later Attack(row) finds them in front.
                        unitMoveTween.OnComplete(() =>
                        {
                            unit.SetIdle();
                        });
                    }
                    lastCol--;
                }
                
            }
        }

        #region Attack

        private System.Collections.IEnumerator AttackUnits(PlayerFieldUnitBase playerUnit, EnemyUnit enemyUnit, int row)
        {
            // A unit already fighting is not started in a second fight.
            if (playerUnit.AttackActive)
                yield break;

            while (playerUnit.IsAlive() && enemyUnit.IsAlive())
            {
                // The pending damage is announced before the hit animations play. This is what
                // lets a wall pick its destroy sound in time.
                enemyUnit.SetIncomingDamage(playerUnit.GetAttackValue(), playerUnit.Color());
                playerUnit.Attack();
                enemyUnit.Attack();
                //waiting some time for animation
                yield return new WaitForSeconds(.5f);

                // Both attack values are read before any damage is applied. Each side therefore
                // hits with its value from before the exchange.
                int playerDamage = playerUnit.GetAttackValue();
                int enemyDamage = enemyUnit.GetAttackValue();
                
                enemyUnit.TakeDamage(playerDamage, playerUnit);

                playerUnit.TakeDamage(enemyDamage);
            }
            playerUnit.EndAttack();
            enemyUnit.EndAttack();

            // Only a surviving enemy returns to idle. The row is then run again so the next unit
            // moves up.
            if (enemyUnit.IsAlive())
            {
                enemyUnit.SetIdle();
            }
            offsetValue -= 0.1f;
            Attack(row);
        }

        #endregion
    }
}
