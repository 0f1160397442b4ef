/*
 * A menu UI component whose Start and Update do nothing.
 */
using Architecture;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

public class MenuUIManager : MonoBehaviour {
    void Start() {
    }

    void Update() {
    }
}
