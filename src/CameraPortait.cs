/*
 * Queues characters and renders each one into its own portrait texture, in batches. CreatePortrait
 * adds a character at most once per pending batch. LateUpdate hands a copy of the queue to the
 * GeneratePortraits coroutine only when no batch is running, so characters queued in the meantime
 * wait for the next batch. The coroutine prepares every character in the batch, waits two frame
 * ends, then renders each one in turn with a temporary orthographic camera and restores its
 * position, facing and layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraPortait : MonoBehaviour
{
    private static CameraPortait s_instance = null;
    /// <summary>
    /// Searches the scene only while the cache is null. If no instance exists it stays null and
    /// searches again on every access; OnDestroy clears it.
    /// </summary>
    public static CameraPortait Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType(typeof(CameraPortait)) as CameraPortait;
            }

            return s_instance;
        }
    }

    private bool m_generatingPortraits;
    private List<Character> m_portraitsToCreate = new List<Character>(30);

    void OnDestroy()
    {
        s_instance = null;
    }

    public void CreatePortrait(Character c)
    {
        if (!m_portraitsToCreate.Contains(c))
        {
            m_portraitsToCreate.Add(c);
        }
    }

    void LateUpdate()
    {
        if (!m_generatingPortraits &&
            m_portraitsToCreate.Count > 0)
        {
            m_generatingPortraits = true;
            // ToArray copies the queue before Clear, so the running batch keeps its own list and
            // later CreatePortrait calls fill the next batch.
            StartCoroutine(GeneratePortraits(m_portraitsToCreate.ToArray()));
            m_portraitsToCreate.Clear();
        }
    }
				
	private System.Collections.IEnumerator GeneratePortraits(Character[] characters)
	{    
        for (int i = 0; i < characters.Length; ++i)
        {
            ObjectUtility.ApplyLayerRecursive(characters[i].GetController().transform.Find("Limbs"),
                LayerMask.NameToLayer("CharacterPortrait"));
            characters[i].Avatar.ForceFacing(Avatar.Facing.Down);
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

		// Set up the camera that will be used for rendering.
		GameObject goRenderer = new GameObject("Portrait camera");
		goRenderer.transform.position = Vector3.left * 10000 - Vector3.forward * 5;
		Camera camera = goRenderer.AddComponent<Camera>();
        camera.backgroundColor = new Color(0f, 0f, 0f, 0f);
		// Only the CharacterPortrait layer is drawn, which is why each character's Limbs were
		// moved to that layer first.
		camera.cullingMask = LayerMask.GetMask("CharacterPortrait");
        camera.orthographic = true;
        camera.orthographicSize = 46;
        camera.nearClipPlane = 0.3f;
        camera.farClipPlane = 1000;
		camera.clearFlags = CameraClearFlags.SolidColor;
		
		// Retrieve the old render texture and create a new one
		RenderTexture oldRtex = RenderTexture.active;
		RenderTexture rtex = new RenderTexture(100, 100, 24, RenderTextureFormat.Default);
		
		camera.targetTexture = rtex;
		// ReadPixels copies from the active render texture, so rtex is made active before the loop
		// and the previous one is restored afterwards.
		RenderTexture.active = rtex;

        for (int i = 0; i < characters.Length; ++i)
        {
            Transform cTransform = characters[i].GetController().transform;
            Vector3 oldPos = cTransform.localPosition;
            // Each character stands at the camera's spot only for its own Render call.
            cTransform.localPosition = Vector3.left * 10000;
            camera.Render();
            cTransform.localPosition = oldPos;
            characters[i].m_portrait.ReadPixels(new Rect(0, 0, 100, 100), 0, 0);
            characters[i].m_portrait.Apply();
            characters[i].Avatar.ForceFacing(Avatar.Facing.Auto);
            ObjectUtility.ApplyLayerRecursive(characters[i].GetController().transform.Find("Limbs"),
                LayerMask.NameToLayer("Character"));
        }

        camera.targetTexture = null;
        // Clearing the flag lets LateUpdate start the next queued batch.
        m_generatingPortraits = false;
		
		RenderTexture.active = oldRtex;
		
		rtex.Release();
		Destroy(rtex);
		Destroy(goRenderer);
    }
}
