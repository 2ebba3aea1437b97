using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using CommonWorkFlow;//公共流程
using CProj;

/// <summary>
/// UI信息
/// </summary>
public class UIHelp : MonoBehaviour
{
  
  
     
   
    
}
