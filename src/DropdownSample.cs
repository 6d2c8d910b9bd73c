/*
 * Writes the two dropdowns' selected indices into a text label when the button is clicked, or an
 * error if the placeholder dropdown reports no selection.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Sample of having a dropdown with a placeholder-title. 
/// </summary>
public class DropdownSample : MonoBehaviour {

    [SerializeField] TextMeshProUGUI text;
    [SerializeField] TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] TMP_Dropdown dropdownWithPlaceholder;

    // Example code to read selected values from the regular dropdown as well as the dropdown with the placeholder.
    public void OnButtonClick() {
      

        // A negative index counts as no selection; otherwise both indices are shown, for example
        // "0 - 2".
        text.text = dropdownWithPlaceholder.value > -1
          ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value
          : "Error: Please make a selection";
    }
}
