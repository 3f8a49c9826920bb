/*
 * Spends 10 coins from the shared GameStatus on a random reward and shows the result in a text
 * label while the Animator plays open and close clips. OpenCase first closes a box left open by an
 * earlier successful open in this session. It then checks the balance, and only on success
 * charges, animates and rolls. CloseCasino hides the label and resets the session count, so the
 * next OpenCase skips the closing step.
 */
using System;
using TMPro;
using UnityEngine;

public class CaseOpening : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    private GameStatus _gameStatus;
    [SerializeField] private TextMeshProUGUI _dropInfo;
    private int _openedCasesInSession = 0;
    private bool _caseIsOpened = false;

    [SerializeField] private AudioSource _caseOpeningFail;
    [SerializeField] private AudioSource _caseOpeningSuccess;

    void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
    }

    public void OpenCase()
    {
        // Both values are set together on a successful open. CloseCasino resets only the counter,
        // so after it this block is skipped even though _caseIsOpened stays true.
        if(_openedCasesInSession >= 1 && _caseIsOpened)
        {
            _dropInfo.enabled = true;
            _animator.Play("CloseBoxAnim", -1, 0f);
            _caseIsOpened = false;
        }

        if(_gameStatus.Coins < 10)
        {
            _dropInfo.enabled = true;
            _dropInfo.text = "Not enough coins! (10 coins required)";

            _caseOpeningFail.Play();

            return;
        }

        _caseOpeningSuccess.Play();

        _openedCasesInSession++;
        _gameStatus.Coins -= 10;
        _caseIsOpened = true;

        _animator.Play("OpenBoxAnim", -1, 0f);
        _dropInfo.enabled = true;

        // The integer Range excludes its upper bound, so casino is 0..99 and the branches give 2%,
        // 18%, 40% and 40%. For example, a roll of 15 fails the first test and lands in the damage
        // branch.
        int casino = UnityEngine.Random.Range(0, 100);

        if (casino < 2) 
        {
            _dropInfo.text = "Jackpot! 100 coins!";
            _gameStatus.Coins += 100;
        }
        else if (casino < 20)
        {
            // Gives 7..14 inclusive, and the same amount goes to both attack stats.
            int damageToAdd = UnityEngine.Random.Range(7, 15);

            _dropInfo.text = "Damage increased by " + damageToAdd + "!";
            _gameStatus.PlayerDamageStrongAttack += damageToAdd;
            _gameStatus.PlayerDamageFastAttack += damageToAdd;
        }
        else if (casino < 60)
        {
            int healthToAdd = UnityEngine.Random.Range(2, 10);

            _dropInfo.text = "Health increased by " + healthToAdd + "!";
            _gameStatus.PlayerHealth += healthToAdd;
        }
        else
        {
            _dropInfo.text = "Loser! Empty box!";
        }

    }

    public void CloseCasino()
    {
        _dropInfo.enabled = false;
        _animator.Play("CloseBoxAnim", -1, 0f);
        _openedCasesInSession = 0;
    }
}
