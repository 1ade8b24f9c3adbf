/*
 * Test enemy whose turn is a visible hop: StartTurn raises it by one unit and arms a one-second
 * timer, and Update lowers it and ends the turn when the timer runs out; -1 means idle. Die
 * removes it from Enemies so a victory can be detected.
 */
using UnityEngine;

public class DummyCE : CombatEntity
{
    float timer = -1f;
    private void Update()
    {
        if (timer > -1)
        {
            if (timer > 0)
            {
                timer -= 1f*Time.deltaTime;
            }
            else
            {
                transform.position -= 1f * Vector3.up;
                timer = -1f;
                CombatManager.Instance.EndTurn();
            }
        }
    }

    public override void StartTurn()
    {
        if (isStunned())
        {
            CombatManager.Instance.EndTurn();
            return;
        }

        transform.position += 1f * Vector3.up;
        timer = 1f;
    }

    public override void Die()
    {
        Debug.Log("Dieded: "+ this.name);
        CombatManager.Instance.Enemies.Remove(this);
        Destroy(this.gameObject);
    }
}
