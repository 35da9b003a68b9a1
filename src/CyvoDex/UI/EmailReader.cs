/*
 * Builds a stacked list of emails under contentEmailRefence once localization is initialized. For
 * each StoryEmailScriptableObject it instantiates text rows bound to the email's from, to, subject
 * and body localized strings, with a margin prefab between rows and a double margin between
 * emails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;

namespace CyvoDex.UI {

    public class EmailReader : MonoBehaviour {

        [SerializeField] private GameObject contentEmailRefence;
        [SerializeField] private GameObject emailMarginPrefab;
        [SerializeField] private GameObject emailDoubleMarginPrefab;
        [SerializeField] private GameObject mailTextContent;
        [SerializeField] private List<StoryEmailScriptableObject> emailScriptableObjectList;

        private IEnumerator Start() {
            // Yields until localization initialization completes before any row is created.
            yield return LocalizationSettings.InitializationOperation;

            bool firstEmail = true;

            foreach (StoryEmailScriptableObject email in emailScriptableObjectList) {
                // The double margin goes before every email except the first, so two emails give:
                // from, margin, to, margin, subject, margin, body, double margin, then the second
                // email's rows. An empty list yields no rows.
                if (firstEmail) {
                    firstEmail = false;
                } else {
                    Instantiate(emailDoubleMarginPrefab, contentEmailRefence.transform);
                }
                Instantiate(mailTextContent, contentEmailRefence.transform).GetComponent<LocalizeStringEvent>().StringReference = email.from;
                Instantiate(emailMarginPrefab, contentEmailRefence.transform);
                Instantiate(mailTextContent, contentEmailRefence.transform).GetComponent<LocalizeStringEvent>().StringReference = email.to;
                Instantiate(emailMarginPrefab, contentEmailRefence.transform);
                Instantiate(mailTextContent, contentEmailRefence.transform).GetComponent<LocalizeStringEvent>().StringReference = email.subject;
                Instantiate(emailMarginPrefab, contentEmailRefence.transform);
                Instantiate(mailTextContent, contentEmailRefence.transform).GetComponent<LocalizeStringEvent>().StringReference = email.body;
            }
        }
    }
}
