/*
 * Fills the race-result page when UIPageController switches to it. Race points are carHealthPoints
 * scaled by the undamaged fraction, the race time is formatted, and bonus points are recounted
 * from tagged fields. In campaign mode the level score is build plus bonus plus race points. Other
 * modes show only the time and the damage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnitySampleAssets.Vehicles.Car;

public class ScorePage2Controller : MonoBehaviour
{

    public Text RoadBuildingPoints;

    public Text CarDamage;
    public Text RaceResult;
    public GameObject bestTime;

    public Text Score;

    public Text BonusPoints;

    private float carHealthPoints;


    void Start()
    {
        carHealthPoints = GameObject.Find("/Level/LevelController").GetComponent<LevelController>().carHealthPoints;
    }

    public void EnableControl()
    {
        RoadBuildingPoints.text = "Road building points: +" + ApplicationData.level_build_points;

        // For example, 1000 health points and 0.25 damage give 750 race points, with the cast
        // truncating any fraction.
        ApplicationData.level_race_points = (int)(carHealthPoints * (1.0f - ApplicationData.level_car_damage));
        float time = ApplicationData.level_race_time;
        int minutes = Mathf.FloorToInt(time / 60F);
        int seconds = Mathf.FloorToInt(time % 60F);
        // Shows minutes, whole seconds and hundredths, so 125.5 seconds displays as 02:05:50.
        int fractions = Mathf.FloorToInt((time * 100) % 100);
        RaceResult.text = string.Format("Race time {0:00}:{1:00}:{2:00}", minutes, seconds, fractions);

        if (ApplicationData.died)
        {
            RaceResult.text += " + 2 min penalty";
        }

        // The best-time marker is never shown in a campaign.
        bestTime.SetActive((ApplicationData.is_besttime && !ApplicationData.is_campain));

        BonusFieldPoints();

        Score.text = string.Empty;

        if (ApplicationData.game_mode == ApplicationData.GameMode.CAMPAIN)
        {
            CarDamage.text = "Car damage " + (int)(ApplicationData.level_car_damage * 100.0f) + "%    +" + ApplicationData.level_race_points + " Points";
            // level_score is computed even after a death. The text then shows 0, and
            // SaveCampainLevel adds nothing for a death.
            ApplicationData.level_score = ApplicationData.level_build_points + ApplicationData.level_build_bonus_points + ApplicationData.level_race_points;

            if (!ApplicationData.died)
            {
                Score.text = "Score: " + ApplicationData.level_score;
            }
            else {
                Score.text = "You died! Score: 0";
            }
        }
        else {
            CarDamage.text = "Car damage " + (int)(ApplicationData.level_car_damage * 100.0f) + "%";
            RoadBuildingPoints.text = string.Empty;
            Score.text = string.Empty;
        }
    }

    public void Disable()
    {
        bestTime.SetActive(false);
    }

    private void BonusFieldPoints()
    {

        // Recounted here because a drive-again opens this page directly, without page 1's
        // EnableControl setting level_build_bonus_points.
        GameObject[] BonusFields = GameObject.FindGameObjectsWithTag("BonusField");
        if (BonusFields.Length > 0)
        {
            int c = 0;
            foreach (GameObject f in BonusFields)
            {
                if (f.GetComponent<BonusfieldController>().on)
                {
                    c++;
                }
            }

            LevelController lc = GameObject.Find("/Level/LevelController").GetComponent<LevelController>();

            ApplicationData.level_build_bonus_points = c * lc.bonusPoints;
            BonusPoints.text = "Bonus Points: " + ApplicationData.level_build_bonus_points;
        }
        else {
            ApplicationData.level_build_bonus_points = 0;
            BonusPoints.text = "Bonus Points: 0";
        }
    }


}
