/*
 * Holds inspector-set dropdown entries, each pairing a string value with a sprite, plus template
 * and container references.
 */
using UnityEngine;
using System;

public class Dropdown : BaseClass {
  [Serializable]
  public class DropdownItem {
    public string val;
    public Sprite sprite;
  }

  public DropdownItem[] items;
  public BaseClass template;
  public BaseClass container;
  public void Click() {

  }
}
