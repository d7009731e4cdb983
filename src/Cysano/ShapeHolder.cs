/*
 * Builds one stage's target: a spinning stack of pooled shapes under this holder, with a diamond
 * or a chest on top. The expected order is InitializeTheStage, then RiseShape, which stacks the
 * shapes and tweens the holder up; the tween's completion arms the player through StartStage, and
 * MoveDown is then called once per destroyed object. Stacking, colour, size and offset state live
 * in fields shared across these calls, and colorIndex and sizeIndex keep their values from one
 * stage to the next.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Cysano
{
    public class ShapeHolder : MonoBehaviour
    {
        [SerializeField]
        private Color darkCol;

        [SerializeField]
        private Text shapeCountText, bossText;

        [SerializeField]
        private Transform[] fxSpawnPos;

        /// <summary>
        /// x is the sideways X offset and y is used as the Z offset; each shape flips the sign of
        /// both, so the stack zigzags.
        /// </summary>
        private Vector2 displacement;
        private Color color1, color2;
        private ShapeData shapeData;
        private Color currentCol, emissionCol;
        /// <summary>
        /// childPositionY starts at 0 and drops 0.5 per shape, so 0.5 is the vertical spacing that
        /// MoveDown also relies on.
        /// </summary>
        private float childPositionY, currentAngle, objPosY, width, length, curDispX, curDispZ, moveDownTime, rotSpeed = 10;
        private float objAngle;
        private float angle = 4;
        private bool startRotating;
        private int ObjectDestroyed, totalObj;
        int sizeIndex = 0;
        private int colorIndex;

        public Transform[] FxSpawnPos
        {
            get { return fxSpawnPos; }
        }

        public bool StartRotating
        {
            get { return startRotating; }
            set { startRotating = value; }
        }


        public void InitializeTheStage(ShapeData _shape, StageData stageData)
        {
            childPositionY = 0;
            width = 1;
            length = 1;

            displacement.x = BaseScript.instance.CurrentLevelInfo.Displacement.Xpos;
            displacement.y = BaseScript.instance.CurrentLevelInfo.Displacement.Ypos;
            curDispX = displacement.x;
            curDispZ = displacement.y;
            currentCol = color2;
            totalObj = stageData.ShapeCount;
            angle = BaseScript.instance.CurrentLevelInfo.AngleBtwShape;

            //This is just to Position the objects in the center
            shapeData = _shape;
            // The holder later rises to this height, which puts the lowest shape at height 0. For
            // example, 5 shapes give 2, and the lowest shape at -2 ends at 0.
            objPosY = 0.5f * (totalObj - 1);
            // Stages before the last get a diamond on top and the last stage gets a chest. Both
            // are placed at height 0 before the holder is levelled.
            if(BaseScript.instance.StageSpawned < BaseScript.instance.CurrentLevelInfo.StageData.Count - 1)
            {
                SpawnDimond();
            }
            else  if (BaseScript.instance.StageSpawned == BaseScript.instance.CurrentLevelInfo.StageData.Count - 1)
            {
                SpawnChest();
            }
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);

            startRotating = true;
            StartCoroutine(RotateStack());
        }

        private void StackObj()
        {
            // Starts at 1, so the loop places totalObj - 1 shapes below the top piece.
            for (int a = 1; a < totalObj; a++)
            {
                // The gradient is sampled at a/totalObj, so with totalObj 5 the bright shapes use
                // 0.2, 0.6 and so on.
                color1 = BaseScript.instance.CurrentLevelInfo.ColorGradient.Evaluate((float)a / totalObj);
                color2 = darkCol;

                // colorIndex alternates between 0 and 1, giving bright and dark shapes in turn.
                // Because it is a field, the next stage continues the pattern instead of
                // restarting it.
                if (colorIndex == 0)
                {
                    colorIndex = 1;
                    currentCol = color1;
                }
                else if (colorIndex == 1)
                {
                    colorIndex = 0;
                    currentCol = color2;
                }

                // Each shape is spawned with the current angle, offset and size, and these are
                // advanced only afterwards. So the first shape of a stage uses the values left by
                // InitializeTheStage or by the last stage.
                SpawnObj();
                currentAngle += angle;
                childPositionY -= 0.5f;
                curDispX = (curDispX == displacement.x) ? -displacement.x : displacement.x;
                curDispZ = (curDispZ == displacement.y) ? -displacement.y : displacement.y;

                if (BaseScript.instance.CurrentLevelInfo.targetSizeType != TargetSizeType.One)
                {
                    if (BaseScript.instance.CurrentLevelInfo.targetSizeType == TargetSizeType.Two)
                    {
                        // Alternates between full size and 0.8 for each shape.
                        width = (width == 1) ? 0.8f : 1;
                        length = (length == 1) ? 0.8f : 1;
                    }
                    else
                    {
                        // sizeIndex cycles through 1,2,3,4,0, giving sizes 0.8, 0.6, 0.8, 1, 1. It is
                        // never reset, so the pattern carries over between stages.
                        sizeIndex++;
                        if(sizeIndex > 4)
                        {
                            sizeIndex = 0;
                        }
                        if (sizeIndex == 0)
                        {
                           
                            width = 1;
                            length = 1;
                        }
                        else if (sizeIndex == 1)
                        {
                            width = 0.8f;
                            length = 0.8f;


                        }
                        else if (sizeIndex == 2)
                        {
                          
                            width = 0.6f;
                            length = 0.6f;
                        }
                        else if (sizeIndex == 3)
                        {
                            width = 0.8f;
                            length = 0.8f;
                        }
                        else if (sizeIndex == 4)
                        {
                            width = 1;
                            length = 1;


                        }
                    }
                }
                else if (BaseScript.instance.CurrentLevelInfo.targetSizeType == TargetSizeType.One)
                {
                    width = 1;
                    length = 1;
                }
            }
        }

        public void RiseShape()
        {
            StackObj();
            // The holder rises to objPosY over 0.8 s after a 0.2 s delay, and StartStage runs once
            // the tween completes.
            transform.DOMove(new Vector3(transform.position.x, objPosY, transform.position.z), 0.8f)
                     .SetDelay(0.2f)
                     .OnComplete(StartStage);
        }

        private void StartStage()
        {
            // The drop in MoveDown lasts slightly less than the fire interval, so it ends before
            // the next shot.
            moveDownTime = PlayerScript.instance.FireRate - 0.005f;
            // This compares GameDetails' currentStage rather than BaseScript's StageSpawned. On
            // the last stage, 19 is added to the count, so a ShapeCount of 10 becomes 29.
            if (GameDetails.instance.currentStage == BaseScript.instance.CurrentLevelInfo.StageData.Count - 1)
            {
                totalObj = totalObj + 19;
            }

            PlayerScript.instance.MaxBalls = totalObj;
            PlayerScript.instance.CurrentBalls = 0;
            PlayerScript.instance.BallScore = 0;
            PlayerScript.instance.CanShoot = true;
            shapeCountText.text = totalObj.ToString();
        }

        IEnumerator RotateStack()
        {
            // Set StartRotating to false to end this loop. Setting it back to true does not
            // restart the loop; only InitializeTheStage starts the coroutine.
            while(startRotating)
            {
                objAngle = transform.localRotation.eulerAngles.y;
                // Each resume adds rotSpeed times the last frame's time. When it resumes about
                // once a frame, the stack turns about 10 degrees per second.
                objAngle += rotSpeed * Time.deltaTime;
                transform.localRotation = Quaternion.Euler(new Vector3(0, objAngle, 0));
                yield return new WaitForSeconds(0.01f);
            }
        }

        private void SpawnObj()
        {
            Vector3 position = new Vector3(transform.position.x + curDispX, childPositionY, transform.position.z + curDispZ);
            GameObject newObj = ObjectPooling.instance.GetPooledObject(shapeData.shapeName);
            newObj.transform.position = position;
            newObj.transform.rotation = Quaternion.Euler(0, currentAngle, 0);
            // SetParent keeps the world position and rotation set above. The scale is applied
            // after parenting, so it is local to the holder.
            newObj.transform.SetParent(transform);
            newObj.SetActive(true);
            newObj.GetComponent<TargetScript>()._MeshRenderer.material.color = currentCol;

            // Bright shapes go on layer 0 and get emission in their own colour, while dark shapes
            // go on layer 9. This check compares colours, not the value of colorIndex.
            if (currentCol == color1)
            {
                // GetComponentInChildren finds the object's own Transform first, so this sets the
                // root object's layer.
                newObj.GetComponentInChildren<Transform>().gameObject.layer = 0;
                newObj.GetComponent<ChangeChildLayer>().ChangeLyer(0);
                newObj.GetComponent<TargetScript>()._MeshRenderer.material.EnableKeyword("_EMISSION");
                newObj.GetComponent<TargetScript>()._MeshRenderer.material.SetColor("_EmissionColor", currentCol * 1);
            }
            else
            {
                newObj.GetComponent<ChangeChildLayer>().ChangeLyer(9);
            }
            newObj.transform.localScale = new Vector3(width, shapeData.sizeY, length);
        }

        private void SpawnDimond()
        {
            Vector3 position = new Vector3(transform.position.x, childPositionY, transform.position.z);
            GameObject newObj = ObjectPooling.instance.GetPooledObject("Diamond");
            newObj.transform.position = position;
            newObj.transform.rotation = Quaternion.Euler(0, 45, 0);
            newObj.transform.localScale = Vector3.one;
            newObj.transform.SetParent(transform);
            newObj.SetActive(true);
        }

        private void SpawnChest()
        {
            Vector3 position = new Vector3(transform.position.x, childPositionY, transform.position.z);
            // Unlike the shapes and the diamond, the chest is created from a prefab rather than
            // taken from the pool.
            GameObject newObj = Instantiate(BaseScript.instance.ChestPrefab, position, Quaternion.identity);
            newObj.transform.SetParent(transform);
            newObj.GetComponent<ChestScript>()
                  .SetColor(BaseScript.instance.CurrentLevelInfo.ColorGradient.Evaluate(.5f), BaseScript.instance.CurrentLevelInfo.StageData[3].StageAngle);
        }


        public void MoveDown(bool value)
        {
            // Passing false still counts the object and updates the text, but skips the 0.5 drop
            // that keeps the next shape at the same height.
            if (value)
                transform.DOMoveY(transform.position.y - 0.5f, moveDownTime);

            ObjectDestroyed++;
            shapeCountText.text = (totalObj - ObjectDestroyed).ToString();

            if (GameDetails.instance.currentStage == BaseScript.instance.CurrentLevelInfo.StageData.Count - 1)
            {
                // On the last stage, a count of 29 removes the obstacles on the 9th destruction
                // and completes the stage on the 29th.
                if (ObjectDestroyed == (totalObj - 20))
                {
                    BaseScript.instance.RemoveObstacles();
                }
            }
            else if (GameDetails.instance.currentStage < BaseScript.instance.CurrentLevelInfo.StageData.Count - 1 && ObjectDestroyed == (totalObj - 1))
            {

                BaseScript.instance.RemoveObstacles();

            }

            if (ObjectDestroyed >= totalObj)
            {
                BaseScript.instance.StageCompleted();
            }
        }
    }
}
