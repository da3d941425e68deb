/*
 * Pressing Q takes a square laid in the plane facing PrimitiveTransform and projects it, along the
 * main camera's forward, onto a quad whose forward is opposite TargetTransform's forward. If all
 * four corners land, both quads are turned to face the camera. The source and projected corners
 * are then drawn under resultGo as colored spheres joined by cylinder edges. Interior angles and
 * edge lengths of the projected shape go to the UI Text arrays, and two strip widths are logged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorTransformImage : MonoBehaviour {

    public Transform PrimitiveTransform;
    public Transform TargetTransform;
    public float planeSize;

    Color[] colorArr = new Color[] {Color.red,Color.green,Color.yellow,Color.blue };
    GameObject resultGo;
    public Text[] pointInfoArr,LengthInfoArr,ChuiLengthInfoArr;

    public Text WholeAngle;

    void Start () {
		
	}
	
	void Update () {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            test();
        }
    }

    void test()
    {
        if (resultGo != null)
        {
            Destroy(resultGo);
        }
        resultGo = new GameObject("resultGo");
        //四边型上的点
        Vector3 primPos = -PrimitiveTransform.forward;
        Vector3 targetPos = -TargetTransform.forward;

        Vector3[] tempV3 = new Vector3[4];

        var plane = CreatePlane(Vector3.up,Vector3.zero,"plane");
        var arr = new GameObject[4];
        // The quad was created facing up, so corners at y = 0 lie in its surface. Once the corners
        // are parented, setting the quad's rotation carries them into PrimitiveTransform's
        // orientation about the origin.
        arr[0] = CreatePoint(new Vector3(5, 0, 5),Color.white , "point");
        arr[0].transform.SetParent(plane.transform);
        arr[1] = CreatePoint(new Vector3(5, 0, -5),Color.white , "point");
        arr[1].transform.SetParent(plane.transform);
        arr[2] = CreatePoint(new Vector3(-5, 0, -5),Color.white , "point");
        arr[2].transform.SetParent(plane.transform);
        arr[3] = CreatePoint(new Vector3(-5, 0, 5),Color.white , "point");
        arr[3].transform.SetParent(plane.transform);

        plane.transform.rotation = PrimitiveTransform.rotation;

        for (int i = 0; i < 4; i++)
        {
            tempV3[i] = arr[i].transform.position;
        }

        List<Vector3> point_4 = new List<Vector3>();

        var plane2 = CreatePlane(targetPos, Vector3.zero, "plane");
        var arr2 = new GameObject[4];

        Vector3 camForward = Camera.main.transform.forward;
        for (int i = 0; i < 4; i++)
        {
            
            Vector3 tempPos = tempV3[i];

            RaycastHit hit;
            // Each ray starts 1000 units behind its corner and runs along the camera's forward.
            // Because the rays are parallel, the square projects to a parallelogram. A corner
            // misses when its projection falls outside the target quad, whose half-width is
            // planeSize/2.
            Ray ray = new Ray(tempPos - camForward*1000f, camForward);
            if (GetRayHit(ray, out hit, plane2))
            {
                arr2[i] = CreatePoint(hit.point, Color.red, "rayPoint");
                arr2[i].transform.SetParent(plane2.transform);
                point_4.Add(hit.point);
            }

        }

        // After a miss, arr2 has empty slots, so the run stops before reading them.
        if (point_4.Count < 4)
        {
            Destroy(plane);
            Destroy(plane2);
            MTDebug.LogError("转换错误,加大planeSize后重试");
            return;
        }

        // Turning the quads also moves their child markers. Corner positions are read again
        // afterwards, before the deferred Destroy removes the quads.
        plane.transform.forward = -camForward;
        plane2.transform.forward = -camForward;
        resultGo.transform.forward = -camForward;
        point_4.Clear();
        for (int i = 0; i < 4; i++)
        {

            tempV3[i] = arr[i].transform.position;
            point_4.Add(arr2[i].transform.position);
        }
        Destroy(plane);
        Destroy(plane2);

        for (int i = 0; i < 4; i++)
        {
            GameObject go1 = CreatePoint(tempV3[i], GetColor(i), "primitve");
            GameObject go2 = CreatePoint(point_4[i], GetColor(i), "target");
            go1.transform.localScale = Vector3.one * 0.4f;
            go2.transform.localScale = Vector3.one * 0.7f;
            go1.transform.SetParent(resultGo.transform);
            go2.transform.SetParent(resultGo.transform);
        }

        // Edge i joins corner i to corner i+1, wrapping 3 to 0. Target edges take corner i's
        // color: edge 0 red, 1 green, 2 yellow, 3 blue.
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            int nextIndex = i + 1;
            if (index == 3)
            {
                nextIndex = 0;
            }
            GameObject go1 = CreateLine(tempV3[index], tempV3[nextIndex], Color.black);
            GameObject go2 = CreateLine(point_4[index], point_4[nextIndex], GetColor(i));
            go1.transform.SetParent(resultGo.transform);
            go2.transform.SetParent(resultGo.transform);
        }


        float[] angleArr = new float[4];
        angleArr[0] = Vector3.Angle(point_4[1] - point_4[0], point_4[3] - point_4[0]);
        angleArr[1] = Vector3.Angle(point_4[0] - point_4[1], point_4[2] - point_4[1]);
        angleArr[2] = Vector3.Angle(point_4[3] - point_4[2], point_4[1] - point_4[2]);
        angleArr[3] = Vector3.Angle(point_4[2] - point_4[3], point_4[0] - point_4[3]);
        float[] lengthArr = new float[4];
        lengthArr[0] = Vector3.Distance(point_4[0], point_4[1]);
        lengthArr[1] = Vector3.Distance(point_4[1], point_4[2]);
        lengthArr[2] = Vector3.Distance(point_4[2], point_4[3]);
        lengthArr[3] = Vector3.Distance(point_4[3], point_4[0]);

        // For a parallelogram, sin of corner 0's angle times the 1→2 length is the gap between the
        // red edge and the yellow edge. Times the 0→1 length, it is the gap between the green and
        // blue edges. A 10-unit square gives 10 for both; a 60° corner gives about 8.66.
        float duibianshu = Mathf.Sin(angleArr[0] * Mathf.Deg2Rad) * lengthArr[1];

        float chuiFenShu = Mathf.Sin(angleArr[0] * Mathf.Deg2Rad) * lengthArr[0];

        Debug.Log("红黄间距 = " + duibianshu);
        Debug.Log("蓝绿间距 = " + chuiFenShu);

        // Rotation of the shape: the angle between source edge 0→3 and target edge 0→3.
        WholeAngle.text = "转角 = " +(Vector3.Angle(tempV3[3] - tempV3[0], point_4[3] - point_4[0]));

        for (int i = 0; i < 4; i++)
        {
            LengthInfoArr[i].color = pointInfoArr[i].color = GetColor(i);
            LengthInfoArr[i].text = "长度:" + lengthArr[i];
            pointInfoArr[i].text = "角度:" + angleArr[i];
        }

        string result = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            result += point_4[i] + "  ";
        }
        Debug.Log(result);
    }

    GameObject CreatePlane(Vector3 normal,Vector3 point, string name = "plane")
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
        go.name = name;
        go.transform.localScale = new Vector3(planeSize, planeSize, 0);
        go.transform.forward = normal;
        go.transform.position = point;
        return go;
    }
    
    GameObject CreatePoint(Vector3 point,Color color, string name = "point")
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        go.name = name;
        go.GetComponent<Renderer>().material.color = color;
        go.transform.position = point;
        go.transform.localScale = Vector3.one * 0.2f;
        return go;
    }

    /// <summary>
    /// If the nearest hit is not target, that object is switched off and the ray cast again, then
    /// switched back on as the recursion unwinds. Blockers, such as the white corner sphere each
    /// ray passes through, are peeled away one by one. Returns false if target is never reached.
    /// </summary>
    static bool GetRayHit(Ray ray, out RaycastHit hit, GameObject target)
    {
        if (Physics.Raycast (ray, out hit))
        {
            var curHitGo = hit.collider.gameObject;
            if(curHitGo == target)
            {
                return true;
            } else
            {
                curHitGo.SetActive (false);
                bool hadHit = GetRayHit(ray, out hit, target);
                curHitGo.SetActive (true);
                return hadHit;
            }
        }
        return false;
    }

    GameObject CreateRay(Vector3 point,Vector3 dir,float length,Color color)
    {
        // The cylinder primitive is two units tall at unit scale, so a y scale of length/2 spans
        // the full length. It is centred halfway along dir, with its up axis set to dir.
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        go.name = "ray";
        go.GetComponent<Renderer>().material.color = color;
        go.transform.localScale = new Vector3(0.1f, length / 2, 0.1f);
        go.transform.position = point + dir.normalized * length / 2;
        go.transform.up = dir;

        return go;
    }
    
    GameObject CreateLine(Vector3 start,Vector3 end,Color color)
    {
        float length = Vector3.Distance(start, end);
        return CreateRay(start, end - start, length, color);
    }

    Color GetColor(int _index)
    {
        return colorArr[_index % colorArr.Length];
    }
}
