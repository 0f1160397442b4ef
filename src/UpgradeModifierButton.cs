/*
 * On Awake, clears the first Text found on this object or its children, leaving the label blank.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Architecture;
using Zenject;

public class UpgradeModifierButton : MonoBehaviour {
    private Text text;
    
    void Awake() {
        text = transform.GetComponentInChildren<Text>();
        text.text = "";
    } 
}
