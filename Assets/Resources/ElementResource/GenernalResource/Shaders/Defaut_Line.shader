Shader "Defaut/Line" {}
