/*
 * Sets the named integer animator parameter to a random value from 0 to States minus 1 whenever
 * its state machine is entered.
 */
using UnityEngine;

public class RandomStateMachineBehaviour : StateMachineBehaviour
{
    public int States;
    public string Parameter;
    
    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        animator.SetInteger(Parameter, Random.Range(0, States));
    }
}
